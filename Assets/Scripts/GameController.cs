using UnityEngine;

/// <summary>
/// Game-wide state shared by the race, its in-race screens and the loader: pause flag, game-over
/// state, loading progress, device class and the player's settings (kept in PlayerPrefs under the
/// same keys the front end saves, so menu and pause sliders see the same values).
/// </summary>
public static class GameController
{
	// Defaults used while a settings key has never been saved (the front end's inspector defaults).
	public const float DEFAULT_MUSIC_LEVEL = 0.7f;
	public const float DEFAULT_SOUND_LEVEL = 0.8f;
	public const float DEFAULT_SENSITIVITY = 0.5f;
	
	// LoadAsset has 9 loading stages and TrackRacer 11; together they fill the bar.
	public const int LOADING_STAGES = 20;
	
	/// <summary>
	/// True while the race is paused. The race skips its own processing while this is set.
	/// </summary>
	public static bool paused;
	
	/// <summary>
	/// 0 playing, 1 win, 2 best time, 3 lose.
	/// </summary>
	public static int gameOverState;
	
	/// <summary>
	/// Camera height setting 0..1; 0.5 puts the camera at TrackRacer's inspector height.
	/// </summary>
	public static float cameraValue = 0.5f;
	
	/// <summary>
	/// Tilt offsets added to the accelerometer reading; set by "Tap to calibrate". They describe
	/// how the player holds the device, so Reset keeps them.
	/// </summary>
	public static float calibrationX;
	public static float calibrationY;
	
	/// <summary>
	/// Counts down from one beat length; PulseScale and the track flash follow it.
	/// </summary>
	public static float musicBeatLevel;
	
	public static float timeWhereGameplayStarted;
	
	/// <summary>
	/// Loading progress 0..1, advanced one stage at a time by IncrementProgressBar.
	/// </summary>
	public static float loadingPercentage;
	
	/// <summary>
	/// Device the editor pretends to be (GameGUIController's inspector value).
	/// </summary>
	public static iPhoneGeneration editorDeviceEmulation = iPhoneGeneration.iPhone3GS;
	
	///////////////////////////////////////
	// SETTINGS
	///////////////////////////////////////
	public static float musicVolume
	{
		get { return GetLevel("MusicLevel", DEFAULT_MUSIC_LEVEL); }
		set { PlayerPrefs.SetFloat("MusicLevel", Mathf.Clamp01(value)); }
	}
	
	public static float sfxVolume
	{
		get { return GetLevel("SoundLevel", DEFAULT_SOUND_LEVEL); }
		set { PlayerPrefs.SetFloat("SoundLevel", Mathf.Clamp01(value)); }
	}
	
	public static float sensitivityValue
	{
		get { return GetLevel("Sensitivity", DEFAULT_SENSITIVITY); }
		set { PlayerPrefs.SetFloat("Sensitivity", Mathf.Clamp01(value)); }
	}
	
	private static float GetLevel(string key, float defaultValue)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetFloat(key);
		}
		return defaultValue;
	}
	
	///////////////////////////////////////
	// GAME STATE
	///////////////////////////////////////
	public static void Pause()
	{
		paused = true;
	}
	
	public static void Resume()
	{
		paused = false;
	}
	
	/// <summary>
	/// Clears the state of one race; called when the race starts.
	/// </summary>
	public static void Reset()
	{
		paused = false;
		gameOverState = 0;
		musicBeatLevel = 0f;
		timeWhereGameplayStarted = 0f;
	}
	
	public static void Win()
	{
		gameOverState = 1;
	}
	
	public static void ShowGameOverWin()
	{
		gameOverState = 1;
	}
	
	public static void ShowGameOverBestTime()
	{
		gameOverState = 2;
	}
	
	public static void ShowGameOverLose()
	{
		gameOverState = 3;
	}
	
	///////////////////////////////////////
	// DEVICE
	///////////////////////////////////////
	/// <summary>
	/// True for the iPhone 3GS class and newer (and for devices Unity cannot name, such as
	/// Android); false for the first iPhone, the iPhone 3G and the first two iPod touches.
	/// </summary>
	public static bool IsDeviceAdvanced()
	{
		iPhoneGeneration generation;
		if (Application.isEditor)
		{
			generation = editorDeviceEmulation;
		}
		else
		{
			generation = iPhoneSettings.generation;
		}
		
		switch (generation)
		{
			case iPhoneGeneration.iPhone:
			case iPhoneGeneration.iPhone3G:
			case iPhoneGeneration.iPodTouch1Gen:
			case iPhoneGeneration.iPodTouch2Gen:
				return false;
			default:
				return true;
		}
	}
	
	///////////////////////////////////////
	// LOADING
	///////////////////////////////////////
	/// <summary>
	/// Advances the loading bar by one stage and shows it on the loading screen, if one with a
	/// progress bar is up.
	/// </summary>
	public static void IncrementProgressBar()
	{
		loadingPercentage = Mathf.Clamp01(loadingPercentage + 1f / LOADING_STAGES);
		
		// The loading screen's view is the "Loading Screen" object; it only has the progress bar
		// views when it was pushed to load a level other than 0.
		GameObject loadingScreen = GameObject.Find("Loading Screen");
		if (loadingScreen == null)
		{
			return;
		}
		Transform background = loadingScreen.transform.Find("Background");
		if (background == null)
		{
			return;
		}
		if (background.Find("Downloading Fill") == null || background.Find("Downloading Background") == null)
		{
			return;
		}
		LoadingScreenController.UpdateProgressBar(loadingPercentage);
	}
	
	///////////////////////////////////////
	// NATIVE FRONT END
	///////////////////////////////////////
	public static void MelmeLioDisplayFrontEnd()
	{
		NativeShell.DisplayFrontEnd();
	}
	
	public static void MelmeLioHideFrontEnd()
	{
		NativeShell.HideFrontEnd();
	}
}
