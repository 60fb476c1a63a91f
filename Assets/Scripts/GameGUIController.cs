/*
 * Hosts the in-game GUI on a MonoBehaviour. Start passes the inspector's device emulation choice
 * to GameController. StartGame resets game state and builds a navigation controller rooted at the
 * HUD screen, and Update forwards each frame to that controller once it exists. An application
 * pause pauses the game and pushes the options screen on top.
 */
using UnityEngine;

public class GameGUIController : MonoBehaviour
{
	/// <summary>
	/// Stays null until StartGame runs; Update and OnApplicationPause both check for that.
	/// </summary>
	[System.NonSerialized] ALNavigationController _navigationController;
	public iPhoneGeneration editorDeviceEmulation = iPhoneGeneration.iPhone3GS;
	///////////////////////////////////////
	// MONOBEHAVIOUR FUNCTIONS
	///////////////////////////////////////
	public void Start()
	{
		GameController.editorDeviceEmulation = editorDeviceEmulation;
	}
	
	public void StartGame()
	{
		PlayerPrefs.SetString("TrackName",PlayerPrefs.GetString("Scene"));
		GameController.Reset();
		// Taken after Reset, so it marks the moment play begins in level-relative time.
		GameController.timeWhereGameplayStarted = Time.timeSinceLevelLoad;
		ALViewController viewController = new HUDScreenController();
		_navigationController = new ALNavigationController(this,viewController);
		// The local reference is released once the navigation controller has been built around it.
		viewController.Release();
		Debug.Log("StartGame()");
	}
	
	///////////////////////////////////////
	// MAIN BEHAVIOR FUNCTIONS
	///////////////////////////////////////
	public void Update()
	{
		if(!(_navigationController == null))
		{
			_navigationController.Update();
		}
	}
	
	/// <summary>
	/// Before StartGame has run there is no navigation controller to push the options screen on,
	/// so a pause then is ignored.
	/// </summary>
	private void OnApplicationPause()
	{
		if (!GameController.paused && _navigationController != null)
		{
			GameController.Pause();
			ALViewController viewController = new OptionsScreenController();
			_navigationController.PushViewController(viewController);
			viewController.Release();
		}
	}
	
	private void OnApplicationQuit()
	{
		// Saves real seconds since the application started, a value that pausing and time scale
		// leave untouched.
		PlayerPrefs.SetFloat("Time",Time.realtimeSinceStartup);
	}
}
