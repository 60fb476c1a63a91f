/*
 * Shows end-of-race statistics from HUDScreenController's static fields. Over three seconds the
 * score, sphere and ring percentages, highest multiplier and longest streak count up from zero.
 * LoadView also stores a new per-track, per-difficulty high score in PlayerPrefs. Once a game-over
 * state is set, Update waits one frame and then returns to scene 0. The Continue button calls
 * GameController.Win.
 */
using UnityEngine;

public class StatsScreenController : ALViewController
{
	protected ALImageView backgroundView;
	protected ALLabelView titleLabel;
	protected ALLabelView scoreLabelView;
	protected ALLabelView scoreView;
	protected ALLabelView ballsLabelView;
	protected ALLabelView ballsView;
	protected ALLabelView ringsLabelView;
	protected ALLabelView ringsView;
	protected ALLabelView multiplierLabelView;
	protected ALLabelView multiplierView;
	protected ALLabelView streakLabelView;
	protected ALLabelView streakView;
	protected ALLabelView speedLabelView;
	protected ALLabelView speedView;
	protected ALButtonView exitButtonView;
	/// <summary>
	/// Seconds since the first Update; drives the count-up animation.
	/// </summary>
	private float countTimer = 0;
	
	/// <summary>
	/// Set when the return to scene 0 begins, so the level load is not repeated on later frames.
	/// </summary>
	bool _isLoading = false;
	private bool waitOneFrame = true;
	
	public override void LoadView ()
	{
		base.LoadView();
		
		// Prepare Local Variables
		float spacingY = 230f;
		float width = 184f;
		float height = 40f;
		float incrementSpacingY = 34f;

		// Labels are centred in the left 300 units and values end 20 units from the right: labelX
		// = (300-184)/2 = 58, valueX = 460-184 = 276.
		float labelX = (300f - width)/2f;
		float valueX = 460f - width;

        string valuefontName = "_fonts/RussellSquare";
		if(Screen.width>480)
		{
			valuefontName = "_fonts/RussellSquare24";
		}

		// Initialize the view
		_view = new ALView("Stats Screen");

		// Add subviews
		backgroundView = new ALImageView("Background",null,new Rect(0f,0f,480f,320f));
		_view.AddSubview(backgroundView);

		titleLabel = new ALLabelView("Title Label","CONGRATULATIONS!",new Rect(120f,280f,240f,32f),"_fonts/RussellSquare24");
		titleLabel.AddShadow();
		backgroundView.AddSubview(titleLabel);

		scoreLabelView = new ALLabelView("Score Label","YOUR SCORE: ",new Rect(labelX,spacingY,width,height),valuefontName);
		scoreLabelView.color = Color.yellow;
		scoreLabelView.alignment = TextAlignment.Right;
		scoreLabelView.AddShadow();
		backgroundView.AddSubview(scoreLabelView);

		scoreView = new ALLabelView("Score","0",new Rect(valueX,spacingY,width,height),valuefontName);
		scoreView.color = Color.cyan;
		scoreView.alignment = TextAlignment.Left;
		scoreView.AddShadow();
		backgroundView.AddSubview(scoreView);

		spacingY-=incrementSpacingY;
		ballsLabelView = new ALLabelView("Balls Label","POWER SPHERES: ",new Rect(labelX,spacingY,width,height),valuefontName);
		ballsLabelView.color = Color.yellow;
		ballsLabelView.alignment = TextAlignment.Right;
		ballsLabelView.AddShadow();
		backgroundView.AddSubview(ballsLabelView);

		ballsView = new ALLabelView("Balls","0%",new Rect(valueX,spacingY,width,height),valuefontName);
		ballsView.color = Color.cyan;
		ballsView.alignment = TextAlignment.Left;
		ballsView.AddShadow();
		backgroundView.AddSubview(ballsView);

		spacingY-=incrementSpacingY;
		ringsLabelView = new ALLabelView("Rings Label","BONUS RINGS: ",new Rect(labelX,spacingY,width,height),valuefontName);
		ringsLabelView.color = Color.yellow;
		ringsLabelView.alignment = TextAlignment.Right;
		ringsLabelView.AddShadow();
		backgroundView.AddSubview(ringsLabelView);

		ringsView = new ALLabelView("Rings","0%",new Rect(valueX,spacingY,width,height),valuefontName);
		ringsView.color = Color.cyan;
		ringsView.alignment = TextAlignment.Left;
		ringsView.AddShadow();
		backgroundView.AddSubview(ringsView);

		spacingY-=incrementSpacingY;
		multiplierLabelView = new ALLabelView("Multiplier Label","HIGHEST MULTIPLIER: ",new Rect(labelX,spacingY,width,height),valuefontName);
		multiplierLabelView.color = Color.yellow;
		multiplierLabelView.alignment = TextAlignment.Right;
		multiplierLabelView.AddShadow();
		backgroundView.AddSubview(multiplierLabelView);

		multiplierView = new ALLabelView("Multiplier","0X",new Rect(valueX,spacingY,width,height),valuefontName);
		multiplierView.color = Color.cyan;
		multiplierView.alignment = TextAlignment.Left;
		multiplierView.AddShadow();
		backgroundView.AddSubview(multiplierView);

		spacingY-=incrementSpacingY;
		streakLabelView = new ALLabelView("Streak Label","LONGEST STREAK: ",new Rect(labelX,spacingY,width,height),valuefontName);
		streakLabelView.color = Color.yellow;
		streakLabelView.alignment = TextAlignment.Right;
		streakLabelView.AddShadow();
		backgroundView.AddSubview(streakLabelView);

		streakView = new ALLabelView("Streak","0",new Rect(valueX,spacingY,width,height),valuefontName);
		streakView.color = Color.cyan;
		streakView.alignment = TextAlignment.Left;
		streakView.AddShadow();
		backgroundView.AddSubview(streakView);

		spacingY-=incrementSpacingY;
		// The button is centred horizontally at x = 240-64 = 176. After five rows spacingY is 60,
		// so the button sits one more step down at y = 26.
		exitButtonView = new ALButtonView("Back Button","CONTINUE",new Rect(480/2-128/2,spacingY-incrementSpacingY,128f,48f),valuefontName);
		exitButtonView.observer = this;
		backgroundView.AddSubview(exitButtonView);
        
		string trackID = PlayerPrefs.GetString("TrackID");
		// Scores are kept per track and difficulty. For example, trackID "3" and difficulty "Hard"
		// give the key "HighScoreTrack3-Hard".
		string sKey = "HighScoreTrack" + trackID + "-" + PlayerPrefs.GetString("Level Difficulty");
		// A missing key reads as 0, so the first positive score for a track always gets stored.
		int iHighScore = PlayerPrefs.GetInt(sKey);
        
		if (HUDScreenController.Score > iHighScore)
		{
			PlayerPrefs.SetInt(sKey, HUDScreenController.Score);
		}
        
		// On Easy difficulty the leaderboard and achievement IDs are not logged; otherwise the
		// block below only logs them.
		bool UpdateOfflineLeaderboards = true;
		if(PlayerPrefs.HasKey("Level Difficulty") && PlayerPrefs.GetString("Level Difficulty") == "Easy")
		{
			UpdateOfflineLeaderboards = false;
		}
		
		if(UpdateOfflineLeaderboards)
		{
			Debug.Log("Leaderboard id set to " + PlayerPrefs.GetString("Leaderboard ID"));
			// The achievement ID is logged only when every sphere was collected, which includes
			// the case where there were none.
			if (HUDScreenController.ScoredNumBalls == HUDScreenController.TotalNumBalls)
			{
				Debug.Log("Achievement id set to " + PlayerPrefs.GetString("Achievement ID"));
			}
		}
	}

	public override void DestroyResources()
	{
		titleLabel.Release();
		titleLabel = null;
		
		exitButtonView.Release();
		exitButtonView = null;
		
		scoreLabelView.Release();
		scoreLabelView = null;
		scoreView.Release();
		scoreView = null;
		ballsLabelView.Release();
		ballsLabelView = null;
		ballsView.Release();
		ballsView = null;
		ringsLabelView.Release();
		ringsLabelView = null;
		ringsView.Release();
		ringsView = null;
		multiplierLabelView.Release();
		multiplierLabelView = null;
		multiplierView.Release();
		multiplierView = null;
		streakLabelView.Release();
		streakLabelView = null;
		streakView.Release();
		streakView = null;
		
		
		backgroundView.Release();
		backgroundView = null;
		
		base.DestroyResources();
	}
	
	public override void Update()
	{
		
		
		if(GameController.gameOverState>0)
		{
			// When a game-over state is first seen, only waitOneFrame is cleared; the scene load
			// happens on the next frame, and once.
			if(!waitOneFrame && !_isLoading)
			{
				_isLoading = true;
			
				PlayerPrefs.SetInt("Returning From Level",1);
				Application.LoadLevel(0);
				GameController.MelmeLioDisplayFrontEnd();
				return;
			}
			waitOneFrame = false;
		}
		
		// Count up to new values
		countTimer+=Time.deltaTime;
		// Progress of the count-up, reaching 1 after three seconds. For example, at 1.5 s with
		// Score 1000 the label shows 500.
		float lt = Mathf.Clamp01(countTimer/3f);
		
		int newScore = (int)((HUDScreenController.Score)*lt);
		scoreView.text = newScore.ToString("N0");
		
		// With no spheres in the race the label keeps its initial "0%", which also avoids dividing
		// by zero.
		if(HUDScreenController.TotalNumBalls!=0)
		{
			// For example, 8 of 10 spheres at lt 0.5 gives (int)(0.8*100*0.5) = 40%.
			int ballsPercent = (int)(((float)HUDScreenController.ScoredNumBalls/HUDScreenController.TotalNumBalls)*100f*lt);
			ballsView.text = ballsPercent.ToString()+"%";
		}
		
		if(HUDScreenController.TotalNumRings!=0)
		{
			int ringsPercent = (int)(((float)HUDScreenController.ScoredNumRings/HUDScreenController.TotalNumRings)*100f*lt);
			ringsView.text = ringsPercent.ToString()+"%";
		}
		
		int newMultiplier = (int)((HUDScreenController.HighestMultiplier)*lt);
		multiplierView.text = "x"+newMultiplier.ToString();
		int newStreak = (int)((HUDScreenController.LongestStreak)*lt);
		streakView.text = newStreak.ToString();
		
		base.Update();
	}
	
	public override void buttonWasReleased (object button)
	{
		if(navigationController!=null)
		{
			if (button == exitButtonView)
			{
				// Only ends the race through Win; leaving the screen is handled by the game-over
				// check in Update.
				GameController.Win();
			}
		}
	}
}
