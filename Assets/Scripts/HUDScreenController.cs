/*
 * Drives the in-race HUD. LoadView zeroes the shared race statistics and lays out a score label, a
 * multiplier label, an imageless full-screen button and a pause button on a 480x320 layout. On
 * each active frame, Update fades the pause button and counts the displayed score up toward Score.
 * It also derives the multiplier from Streak and, when the level is finished or a game-over state
 * is set, pushes the stats or loading screen. The public static fields hold the race statistics
 * that StatsScreenController reads after the race. Releasing the pause button pauses the game and
 * opens the options screen.
 */
using UnityEngine;

public class HUDScreenController : ALViewController
{
	protected ALLabelView scoreValueView;
	protected ALLabelView multiplierView;
	protected ALImageView accelerometerFillView;
	protected ALImageView powerFillView;
	protected Rect multiplierOriginalRect;
	protected float multiplierPulse = 0;
	
	protected ALImageView borderImageView;
	protected ALImageView topBorderImageView;
	protected ALImageButtonView acceleratorButtonView;
	protected ALImageButtonView brakeButtonView;
	protected ALImageView speedometerBackgroundView;
	protected ALImageView speedometerNeedleView;
	protected ALImageView healthTempView;
	protected ALImageView timeBackgroundView;
	protected ALLabelView timeLabelView;
	protected ALLabelView streakView;
	protected ALImageView accelerometerBackgroundView;
	protected ALImageView boostBackgroundView;
	protected ALImageView boostFillView;
	protected ALImageView boostFullView;
	protected ALImageView waveFormView;
	protected ALImageView leftVUMeterView;
	protected ALImageView rightVUMeterView;
	protected AL3DModelView arrowView;
	protected ALImageButtonView pauseButtonView;
	protected ALImageButtonView bgButtonView;
	/// <summary>
	/// Only read and cleared in buttonWasReleased; while true, one pause-button release is
	/// swallowed.
	/// </summary>
	protected bool _skipping = false;
	/// <summary>
	/// Static so they outlive this controller; LoadView resets them at the start of each HUD.
	/// </summary>
	public static int Score = 0;
	public static float ScoreLerp = 0;
	public static int Streak = 0;
	public static float Power = 0f;
	public static float MusicCompletePercentage = 0f;
	public static int TotalNumBalls = 0;
	public static int ScoredNumBalls = 0;
	public static int TotalNumRings = 0;
	public static int ScoredNumRings = 0;
	public static int HighestMultiplier = 0;
	public static int Multiplier = 1;
	public static int CurrentStreak = 0;
	public static int LongestStreak = 0;
	public static float Speed = 0f;
	public static float TopSpeed = 0f;
	public static float SpikeFillLerp = 2;
	protected float _accelerometerTarget = 0;
	protected float _accelerometerLevel = 0;
	protected static float MAX_POWER_FILL = 90f;
	protected static float MAX_ACCELEROMETER_FILL = 80f;
	protected static float MID_ACCELEROMETER_FILL = 40f;
	protected static float MIN_ACCELEROMETER_FILL = 1f;
	protected static float MAX_WAVEFORM_HEIGHT = 22f;
	/// <summary>
	/// Seconds of remaining pause-button visibility; the tint alpha is this value clamped to 0..1,
	/// so from 2 the button stays fully opaque for one second and then fades over the next.
	/// </summary>
	float pauseButtonFade = 2f;
	/// <summary>
	/// Delays the game-over transition by one Update after a game-over state is first seen.
	/// </summary>
	bool waitOneFrame = true;
	
	///////////////////////////////////////
	// ALViewController METHODS
	///////////////////////////////////////
	public override void LoadView()
	{
		// Initialize the view
		_view = new ALView("HUD Screen");
		Debug.Log("HUD Screen");
		
		// Initialize the score areas
		Score = 0;
		Multiplier = 1;
		ScoreLerp = 0;
		Streak = 0;
		Power = 0f;
		MusicCompletePercentage = 0f;
		TotalNumBalls = 0;
		ScoredNumBalls = 0;
		TotalNumRings = 0;
		ScoredNumRings = 0;
		// HighestMultiplier starts at 1, not 0, because Multiplier itself starts at 1.
		HighestMultiplier = 1;
		CurrentStreak = 0;
		LongestStreak = 0;
		Speed = 0;
		TopSpeed = 0;
		SpikeFillLerp = 2f;
		
		// we use this to display to right path for gui assets
		string deviceFolder="iphone";
		// Only first-generation iPad hardware switches the HUD art to the ipad folder; every other
		// generation uses iphone.
		if (iPhoneSettings.generation==iPhoneGeneration.iPad1Gen) 
		{
		deviceFolder="ipad";
		}
		
		// Add subviews
		topBorderImageView = new ALImageView("Top Border Image","_GUI/"+deviceFolder+"/HUD",new Rect(6f,271f,148f,44f));
		_view.AddSubview(topBorderImageView);
		
		scoreValueView = new ALLabelView("Score","0",new Rect(24f,280f,85f,27f));
		scoreValueView.alignment = TextAlignment.Left;
		scoreValueView.color = Color.white;
		_view.AddSubview(scoreValueView);
		
		Rect rect=new Rect(70f,280f,116f,27f);
		multiplierView = new ALLabelView("Time Value","1X",rect);
		multiplierView.alignment = TextAlignment.Center;
		multiplierView.color = Color.white;
		multiplierOriginalRect = multiplierView.bounds;
		
		_view.AddSubview(multiplierView);
		
		// Add buttons
		Rect r = new Rect(0,0,480,320);
		// Covers the whole 480x320 screen with no image, so any tap reaches buttonWasPressed and
		// buttonWasReleased and makes the pause button visible again.
		bgButtonView = new ALImageButtonView("HUD BG",null,r);
		bgButtonView.observer = this;
		_view.AddSubview(bgButtonView);
		
		Vector2 pauseButtonDim = new Vector2(64f,64f);
		// Anchors the 64x64 button to the top-right corner: x = 480-64 = 416, y = 320-64 = 256.
		Rect pauseButtonRect = new Rect(480f-pauseButtonDim.x,320-pauseButtonDim.y,pauseButtonDim.x,pauseButtonDim.y);
		
		pauseButtonView = new ALImageButtonView("Pause Button","_GUI/pause64",pauseButtonRect);
		pauseButtonView.SetTint(new Color(0.5f,0.5f,0.5f,1));
		pauseButtonView.observer = this;
		_view.AddSubview(pauseButtonView);
		
		pauseButtonFade = 2f;
	}
	
	public override void viewDidAppear ()
	{
		
	}
	
	public override void DestroyResources()
	{
		pauseButtonView.Release();
		pauseButtonView = null;
		bgButtonView.Release();
		bgButtonView = null;
		topBorderImageView.Release();
		topBorderImageView = null;
		
		
		scoreValueView.Release();
		scoreValueView = null;
		multiplierView.Release();
		multiplierView = null;
		
		if(speedometerNeedleView!=null)
			speedometerNeedleView.Release();
		speedometerNeedleView = null;
		if(healthTempView!=null)
			healthTempView.Release();
		healthTempView = null;
		if(timeLabelView!=null)
			timeLabelView.Release();
		timeLabelView = null;
		if(streakView!=null)
			streakView.Release();
		streakView = null;
		
		if(boostFillView!=null)
			boostFillView.Release();
		boostFillView = null;
		if(boostFullView!=null)
			boostFullView.Release();
		boostFullView = null;
		if(waveFormView!=null)
			waveFormView.Release();
		waveFormView = null;
		if(leftVUMeterView!=null)
			leftVUMeterView.Release();
		leftVUMeterView = null;
		if(rightVUMeterView!=null)
			rightVUMeterView.Release();
		rightVUMeterView = null;
		base.DestroyResources();
	}
	
	/// <summary>
	/// Showing or hiding the HUD also resumes or pauses the game, so covering it with another
	/// screen pauses play.
	/// </summary>
	public override bool active
	{
		get
		{
			return base.view.active;
		}
		set
		{
			base.view.active = value;
			
			if(value)
			{
				GameController.Resume();
			}
			else
			{
				GameController.Pause();
			}
		}
	}	

	public override void viewWillDisappear()
	{
		
	}
	
	public override void Update()
	{
		// An inactive HUD skips all of its updates, including the fade, the score count and
		// game-over checks.
		if(!active)
			return;
		
		pauseButtonFade-=Time.deltaTime;
		pauseButtonView.SetTint(new Color(0.5f,0.5f,0.5f,Mathf.Clamp01(pauseButtonFade)));
		
		// Finished raceing
		if(TrackRacer.finishedLevel)
		{
			// Show Stats.
			ALViewController viewController = new StatsScreenController();
			navigationController.PushViewController(viewController);
			viewController.Release();
		}
		
		// Update score
		if(Score!=ScoreLerp)
		{
			// A step of 1 makes the lerp jump straight to the target, so devices that are not
			// advanced show the new score at once; advanced devices close twice the frame time's
			// fraction of the gap per frame.
			float lt = 1.0f;
			if(GameController.IsDeviceAdvanced())
			{
				lt=Time.deltaTime*2f;
			}
			// The lerp aims at Score+1 because truncating the result would otherwise approach
			// Score forever without reaching it. For example, 99.6 truncates to 99, but aiming at
			// 101 lets the value pass 100. It is then held at Score, where the update stops.
			ScoreLerp = Mathf.Min(Mathf.Lerp(ScoreLerp,Score+1,lt),Score);
			int intScore = (int)ScoreLerp;
			scoreValueView.text = intScore.ToString("N0");
		}
		
		// Check for game over
		if(GameController.gameOverState==1)
		{
			if(!waitOneFrame)
			{
				GameController.ShowGameOverWin();
		
				ALViewController viewController = new LoadingScreenController();
				(viewController as LoadingScreenController).levelToLoad=0;
				navigationController.PushViewController(viewController);
				viewController.Release();
				return;
			}
			waitOneFrame = false;
		}
		else if(GameController.gameOverState==2)
		{
			if(!waitOneFrame)
			{
				GameController.ShowGameOverBestTime();
		
				ALViewController viewController = new LoadingScreenController();
				(viewController as LoadingScreenController).levelToLoad=0;
				navigationController.PushViewController(viewController);
				viewController.Release();
				return;
			}
			waitOneFrame = false;
		}
		else if(GameController.gameOverState==3)
		{
			if(!waitOneFrame)
			{
				GameController.ShowGameOverLose();
		
				ALViewController viewController = new LoadingScreenController();
				(viewController as LoadingScreenController).levelToLoad=0;
				navigationController.PushViewController(viewController);
				viewController.Release();
				return;
			}
			waitOneFrame = false;
		}
		
		// Update multiplier
		_accelerometerLevel = (float)(Streak%TrackRacer.powerupNumPerMultiplier)/TrackRacer.powerupNumPerMultiplier;
		
		int newMultiplier = (Streak/TrackRacer.powerupNumPerMultiplier)+1;
		if(newMultiplier!=Multiplier)
		{
			// The highest value reached is kept for the stats screen.
			if(newMultiplier>HighestMultiplier)
			{
				HighestMultiplier = newMultiplier;
			}
			multiplierView.text = "x" + newMultiplier.ToString();
			Multiplier = newMultiplier;
		}
		
		// Called last, and skipped when a game-over transition has already returned early above.
		base.Update();
	}
	
	public override void buttonWasPressed(object button)
	{
		if(navigationController!=null)
		{
			// Any press on an observed button restores one full second of pause-button visibility.
			pauseButtonFade = 1f;
			if (button==pauseButtonView)
			{
				if (TrackRacer.myTimeSinceLevelLoad<16)
				{
				}
			}
			
		}
	}

	public override void buttonWasReleased(object button)
	{
		if(navigationController!=null)
		{
			pauseButtonFade = 1f;
			if (button == pauseButtonView)
			{
				if(_skipping)
				{
					_skipping=false;
					return;
				}
				
				// Guards against stacking a second options screen while the game is already
				// paused.
				if(GameController.paused)
					return;
				GameController.Pause();
				
				ALViewController viewController = new OptionsScreenController();
				navigationController.PushViewController(viewController);
				viewController.Release();
			}
		}
	}
}
