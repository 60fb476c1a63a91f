/*
 * Shows a loading screen and loads a scene by build index. On its first Update it loads the level
 * stored in levelToLoad. For a nonzero level it first builds a hidden progress bar and shows a
 * random tip, keeping the screen's object alive across the load. The static UpdateProgressBar
 * later shows the bar and sets its fill width.
 */
using UnityEngine;

public class LoadingScreenController : ALViewController
{
	
	protected ALView backgroundView;
	protected ALImageView logoView;
	protected ALImageView loadingView;
	protected ALLabelView tipsLabelView;
	
	/// <summary>
	/// Static so the static UpdateProgressBar can reach the views created by an instance.
	/// </summary>
	protected static ALImageView downloadingBackgroundView;
	protected static ALImageView downloadingFillView;
	protected static float MAX_DOWNLOADING_FILL = 150f;
	
	/// <summary>
	/// Makes the load start only once, on the first Update after the view is loaded.
	/// </summary>
	protected bool startedLoading;
	protected int _levelToLoad;
	
	public static string[] tips = new string[] {"HIT THE JUMPS! THE RINGS ARE WORTH BIG POINTS!","HOW DO YOU STACK UP AGAINST YOUR FRIENDS?","USE THE RADAR TO PLAN YOUR PATH!","KEEP THE MUSIC PLAYING!","ARE YOU FAST? CHECK THE GLOBAL LEADERBOARD!","AWESOME COMES BEFORE SUPER!","TAP SHIP TO PAUSE!","CAN YOU TOP YOUR HIGH SCORE?!","STREAKS INCREASE THE MULTIPLIER!","STAY FOCUSED, RECOVER QUICK!","NEW TRACKS ARE COMING!","STREAK OF POWER SPHERES BOOST SPEED!","TRY CHANGING YOUR CAMERA HEIGHT!"};

	public int levelToLoad
	{
		get{return _levelToLoad;}
		set{_levelToLoad = value;}
	}
	
	public override void LoadView()
	{
		// Initialize the view
		_view = new ALView("Loading Screen");
		
		// Add subviews
		backgroundView = new ALImageView("Background","bg_generic",new Rect(0f,0f,480f,320f));
		_view.AddSubview(backgroundView);
		
		logoView = new ALImageView("Logo","logo",new Rect(0f,128f,480f,64f));
		_view.AddSubview(logoView);
		
		loadingView = new ALImageView("Loading","loadingText",new Rect(151f,120f,178f,24f));
		_view.AddSubview(loadingView);
		
		tipsLabelView = new ALLabelView("Tips label",string.Empty,new Rect(0f,70f,480f,64f));
		tipsLabelView.color = Color.yellow;
		tipsLabelView.AddShadow();
		backgroundView.AddSubview(tipsLabelView);
	}
	
	public override void DestroyResources()
	{
		tipsLabelView.Release();
		tipsLabelView = null;
		loadingView.Release();
		loadingView = null;
		logoView.Release();
		logoView = null;
		
		if(downloadingBackgroundView!=null)
		{
			downloadingBackgroundView.Release();
		}
		downloadingBackgroundView = null;
		if(downloadingFillView!=null)
		{
			downloadingFillView.Release();
		}
		downloadingFillView = null;
		backgroundView.Release();
		backgroundView = null;
		
		base.DestroyResources();
	}
	
	public override void Update()
	{
		if(!startedLoading)
		{
			startedLoading = true;
			
			if(_levelToLoad!=0)
			{
				// Show progress bar
				GameObject.DontDestroyOnLoad(GameObject.Find("Loading Screen"));
				downloadingBackgroundView = new ALImageView("Downloading Background","ProgressBackground",new Rect(155f,110f,160f,14f));
				backgroundView.AddSubview(downloadingBackgroundView);
				downloadingBackgroundView.active = false;
				downloadingFillView = new ALImageView("Downloading Fill","ProgressFill",new Rect(160f,116f,100f,2f));
				backgroundView.AddSubview(downloadingFillView);
				downloadingFillView.active = false;
				// The fill starts at zero width and stays hidden until UpdateProgressBar is
				// called.
				Rect rect = downloadingFillView.bounds;
				rect.width = 0;
				downloadingFillView.bounds = rect;
				
				// Show tips
				int id = Random.Range(0,tips.Length);
				tipsLabelView.text = tips[id];
			}
			
			// Load the next level
			Application.LoadLevel(_levelToLoad);
			ALResourceManager.ResetSharedResourceManager();
		}
	}
	
	/// <summary>
	/// Needs the static views made by an Update with a nonzero level. The fill width is 150 times
	/// percentage, so 0.5 gives a 75-unit-wide bar. In the editor the call does nothing.
	/// </summary>
	public static void UpdateProgressBar(float percentage)
	{
		if(!Application.isEditor)
		{
			downloadingBackgroundView.active = true;
			downloadingFillView.active = true;
			Rect rect = downloadingFillView.bounds;
			rect.width = MAX_DOWNLOADING_FILL*percentage;
			downloadingFillView.bounds = rect;
		}
	}
}
