// Rules of GameController, SwipeControl (driven through Input and frames) and CSV.
using UnityEngine;
using Xunit;

/// <summary>
/// GameController's state is static, so each fact starts with Engine.Fresh and puts back by hand
/// anything Reset keeps.
/// </summary>
public class GameControllerRuleTests
{
	[Fact]
	public void Pause_sets_and_Resume_clears_the_paused_flag()
	{
		Engine.Fresh();
		GameController.Pause();
		Assert.True(GameController.paused);
		GameController.Resume();
		Assert.False(GameController.paused);
	}

	/// <summary>
	/// Win and ShowGameOverWin give state 1, BestTime gives 2 and Lose gives 3. Reset returns to 0
	/// and clears paused but leaves calibrationX alone.
	/// </summary>
	[Fact]
	public void GameOver_states_and_Reset_which_keeps_the_calibration()
	{
		Engine.Fresh();
		GameController.Win();
		Assert.Equal(1, GameController.gameOverState);
		GameController.ShowGameOverBestTime();
		Assert.Equal(2, GameController.gameOverState);
		GameController.ShowGameOverLose();
		Assert.Equal(3, GameController.gameOverState);
		GameController.ShowGameOverWin();
		Assert.Equal(1, GameController.gameOverState);

		GameController.Pause();
		GameController.calibrationX = 0.25f;
		GameController.Reset();
		Assert.Equal(0, GameController.gameOverState);
		Assert.False(GameController.paused);
		Assert.Equal(0.25f, GameController.calibrationX);
		// Restored by hand, since Reset does not touch it.
		GameController.calibrationX = 0f;
	}

	/// <summary>
	/// Before the platform is set, the emulated generation decides and the real iPhone4 is ignored.
	/// As the iPhone player, the real generation decides: the four oldest models are not advanced,
	/// while 3GS, the third iPod, the first iPad and iPhone 4 are.
	/// </summary>
	[Fact]
	public void IsDeviceAdvanced_uses_the_emulated_device_in_the_editor_and_the_real_one_on_the_iPhone()
	{
		Engine.Fresh();
		iPhoneSettings.generation = iPhoneGeneration.iPhone4;
		GameController.editorDeviceEmulation = iPhoneGeneration.iPhone3G;
		Assert.False(GameController.IsDeviceAdvanced());
		GameController.editorDeviceEmulation = iPhoneGeneration.iPad1Gen;
		Assert.True(GameController.IsDeviceAdvanced());

		Application.SetPlatform(RuntimePlatform.IPhonePlayer);
		GameController.editorDeviceEmulation = iPhoneGeneration.iPhone4;
		foreach (var old in new[] { iPhoneGeneration.iPhone, iPhoneGeneration.iPhone3G, iPhoneGeneration.iPodTouch1Gen, iPhoneGeneration.iPodTouch2Gen })
		{
			iPhoneSettings.generation = old;
			Assert.False(GameController.IsDeviceAdvanced());
		}
		foreach (var newer in new[] { iPhoneGeneration.iPhone3GS, iPhoneGeneration.iPodTouch3Gen, iPhoneGeneration.iPad1Gen, iPhoneGeneration.iPhone4 })
		{
			iPhoneSettings.generation = newer;
			Assert.True(GameController.IsDeviceAdvanced());
		}
	}

	/// <summary>
	/// Each call adds 0.05. After 19 calls the value is 0.95 within float error, hence the range
	/// check. The 20th call reaches 1, and a 21st leaves it at exactly 1.
	/// </summary>
	[Fact]
	public void IncrementProgressBar_fills_the_bar_in_20_stages()
	{
		Engine.Fresh();
		for (int i = 0; i < 19; i++) GameController.IncrementProgressBar();
		Assert.InRange(GameController.loadingPercentage, 0.94f, 0.96f);
		GameController.IncrementProgressBar();
		Assert.Equal(1f, GameController.loadingPercentage, 5);
		GameController.IncrementProgressBar();
		Assert.Equal(1f, GameController.loadingPercentage);
	}

	/// <summary>
	/// With no prefs the getters give 0.7, 0.8 and 0.5. The setters write MusicLevel and
	/// SoundLevel, and a sound level of 1.5 is stored as 1. Sensitivity is read straight from its
	/// pref.
	/// </summary>
	[Fact]
	public void Settings_read_and_write_the_MusicLevel_SoundLevel_Sensitivity_prefs()
	{
		Engine.Fresh();
		Assert.Equal(0.7f, GameController.musicVolume);
		Assert.Equal(0.8f, GameController.sfxVolume);
		Assert.Equal(0.5f, GameController.sensitivityValue);

		GameController.musicVolume = 0.3f;
		GameController.sfxVolume = 1.5f;
		PlayerPrefs.SetFloat("Sensitivity", 0.9f);
		Assert.Equal(0.3f, PlayerPrefs.GetFloat("MusicLevel"));
		Assert.Equal(1f, PlayerPrefs.GetFloat("SoundLevel"));
		Assert.Equal(0.3f, GameController.musicVolume);
		Assert.Equal(0.9f, GameController.sensitivityValue);
	}
}

public class SwipeControlRuleTests
{
	// A picker of 5 items, 100 GUI units wide, drawn at 200% (GUI unit = 2 screen pixels), taking input in the full screen.
	static SwipeControl Picker()
	{
		Engine.Fresh();
		var swipe = (SwipeControl)new GameObject("Picker").AddComponent(typeof(SwipeControl));
		swipe.partWidth = 100;
		swipe.maxValue = 4;
		swipe.matrix = Matrix4x4.Scale(new Vector3(2, 2, 1));
		swipe.controlEnabled = true;
		swipe.SetMouseRect(new Rect(0, 0, 240, 160));
		// Centre item at GUI x 70..170: left edge 0..70, right edge 170..240.
		swipe.CalculateEdgeRectsFromMouseRect(new Rect(70, 40, 100, 80));
		Player.Frame();
		return swipe;
	}

	// Screen pixels, y up; GUI y 80 = screen y 160.
	static void Drag(float fromX, float toX)
	{
		Engine.Mouse(fromX, 160, true);
		Engine.Mouse((fromX + toX) / 2, 160, true);
		Engine.Mouse(toX, 160, true);
		Engine.Mouse(toX, 160, false);
	}

	/// <summary>
	/// 400 to 200 is 200 pixels, which is 100 GUI units or one part width. So smoothValue reads 1
	/// while still held and settles there after release.
	/// </summary>
	[Fact]
	public void Dragging_left_by_one_part_width_moves_to_the_next_item()
	{
		var swipe = Picker();
		Engine.Mouse(400, 160, true);
		Engine.Mouse(300, 160, true);
		Engine.Mouse(200, 160, true);
		Assert.Equal(1f, swipe.smoothValue, 4);
		Engine.Mouse(200, 160, false);
		Player.Frames(30);
		Assert.Equal(1, swipe.currentValue);
		Assert.Equal(1f, swipe.smoothValue);
	}

	/// <summary>
	/// 120 pixels is 0.6 of an item and rounds to item 1. Dragging back 80 pixels leaves 0.6, still
	/// item 1. Dragging back 120 pixels leaves 0.4, which rounds to 0.
	/// </summary>
	[Fact]
	public void Release_settles_on_the_nearest_item()
	{
		var swipe = Picker();
		Drag(400, 280);   // 0.6 of an item
		Assert.Equal(1, swipe.currentValue);
		Player.Frames(30);
		Assert.Equal(1f, swipe.smoothValue);
		Drag(200, 280);   // back 0.4 of an item
		Assert.Equal(1, swipe.currentValue);
		Player.Frames(30);
		Drag(200, 320);   // back 0.6 of an item
		Assert.Equal(0, swipe.currentValue);
	}

	/// <summary>
	/// Screen x 420, 240 and 60 are GUI x 210, 120 and 30, which fall on the right edge, the centre
	/// item and the left edge. Each Drag here is a press and a lift at one point.
	/// </summary>
	[Fact]
	public void Clicking_an_edge_steps_one_item_only_when_clickEdgeToSwitch()
	{
		var swipe = Picker();
		Drag(420, 420);   // right edge
		Assert.Equal(1, swipe.currentValue);
		Drag(240, 240);   // centre item
		Assert.Equal(1, swipe.currentValue);
		Drag(60, 60);     // left edge
		Assert.Equal(0, swipe.currentValue);
		swipe.clickEdgeToSwitch = false;
		Drag(420, 420);
		Assert.Equal(0, swipe.currentValue);
	}

	/// <summary>
	/// Both flags must be on; with either one off the value is left untouched.
	/// </summary>
	[Fact]
	public void No_input_is_taken_without_controlEnabled_or_allowInput()
	{
		var swipe = Picker();
		swipe.controlEnabled = false;
		Drag(400, 100);
		Assert.Equal(0, swipe.currentValue);
		Assert.Equal(0f, swipe.smoothValue);
		swipe.controlEnabled = true;
		swipe.allowInput = false;
		Drag(400, 100);
		Drag(420, 420);
		Assert.Equal(0, swipe.currentValue);
		Assert.Equal(0f, swipe.smoothValue);
	}

	/// <summary>
	/// Dragging right from item 0 would go below 0, so the value stays at 0. Each leftward drag of
	/// 460 pixels is 2.3 items, so four of them would pass 4 without the clamp, and a fifth changes
	/// nothing.
	/// </summary>
	[Fact]
	public void SmoothValue_stays_within_0_and_maxValue()
	{
		var swipe = Picker();
		Engine.Mouse(100, 160, true);
		Engine.Mouse(300, 160, true);
		Engine.Mouse(470, 160, true);
		Assert.Equal(0f, swipe.smoothValue);
		Engine.Mouse(470, 160, false);

		for (int i = 0; i < 4; i++) Drag(470, 10);
		Assert.Equal(4, swipe.currentValue);
		Player.Frames(30);
		Assert.Equal(4f, swipe.smoothValue);
		Drag(470, 10);
		Assert.Equal(4f, swipe.smoothValue);
		Assert.Equal(4, swipe.currentValue);
	}
}

/// <summary>
/// Quotes stay in the field, and a doubled quote does not end the quoted part, so its comma stays
/// inside. Two commas in a row give an empty field.
/// </summary>
public class CSVRuleTests
{
	[Fact]
	public void Commas_inside_quotes_and_doubled_quotes_stay_in_the_field()
	{
		Assert.Equal(new[] { "\"say \"\"hi, you\"\"\"", "", "x" }, CSV.LineToArray("\"say \"\"hi, you\"\"\",,x"));
	}
}
