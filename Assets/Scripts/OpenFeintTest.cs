using UnityEngine;

/// <summary>
/// Test screen that steps through init, dashboard, score submission and achievement submission.
/// </summary>
public class OpenFeintTest : MonoBehaviour {
	
	private OpenFeintFacade openFeint;

	/// <summary>
	/// Create the OpenFeint plugin facade executive
	/// </summary>
	void Start ()
	{
		openFeint = new OpenFeintFacade();
	}

	/// <summary>
	/// All the UI needed for working with the OpenFeint C#->Obj-C++ wrapper
	/// </summary>
	void OnGUI()
	{
		// These are literals, so the null checks below always pass. The init button's state then
		// rests only on isInitialized.
		string YOUR_APP_NAME = "Rhythm Racer X";										// Your game's title as it appears on OpenFeint
		string YOUR_PRODUCT_KEY = "YOUR_PRODUCT_KEY";									// Obtained from http://www.openfeint.com
		string YOUR_PRODUCT_SECRET = "YOUR_PRODUCT_SECRET";								// Obtained from http://www.openfeint.com
		string YOUR_GAME_ID = "YOUR_GAME_ID";											// Obtained from http://www.openfeint.com
		string YOUR_SCOREBOARD_ID = "YOUR_SCOREBOARD_ID";								// Obtained from http://www.openfeint.com
		int SUBMIT_SCORE_NUMBER = 42;
		int SUBMIT_ACHIEVEMENT_NUMBER = 1337;											// Achievement number to submit to OpenFeint


		// Enable or disable buttons depending on whether OpenFeint has been initialized
		GUI.enabled = YOUR_APP_NAME != null && YOUR_PRODUCT_KEY != null && YOUR_PRODUCT_SECRET != null && YOUR_GAME_ID != null && !openFeint.isInitialized();

		// While disabled, the label shows "OpenFeint Initialized" once a user is logged in,
		// otherwise "Initializing...".
		if (GUI.Button (new Rect (10,10,300,80), GUI.enabled ? "Initialize OpenFeint" : openFeint.isUserLoggedIn () ? "OpenFeint Initialized" : openFeint.isInitialized () ? "Initializing..." : "Error: Provide OpenFeint login data"))
		{
			// This is the ONLY button that's enabled before OpenFeint is initialized
			openFeint.Init(YOUR_APP_NAME, YOUR_PRODUCT_KEY, YOUR_PRODUCT_SECRET, YOUR_GAME_ID);
		}

		// OpenFeint must be initialized before showing the Dashboard
		GUI.enabled = openFeint.isUserLoggedIn();
		// GUI.enabled carries over to later buttons. Score and achievement buttons work only while
		// a user is logged in.
		if (GUI.Button (new Rect (10,110,300,80), "Open OpenFeint Dashboard"))
		{
			openFeint.OpenDashboard();
		}

		// OpenFeint must be initialized and the scoreboard number provided before submitting scores
		GUI.enabled = GUI.enabled && YOUR_SCOREBOARD_ID != null;
		if (GUI.Button (new Rect (10,210,300,80), "Submit score (" + SUBMIT_SCORE_NUMBER + ") to " + YOUR_SCOREBOARD_ID))
		{
			openFeint.SubmitScore(YOUR_SCOREBOARD_ID, SUBMIT_SCORE_NUMBER);
		}
		
		// OpenFeint must be initialized before submitting achievements
		if (GUI.Button (new Rect (10,310,300,80), "Submit achievement (" + SUBMIT_ACHIEVEMENT_NUMBER + ") to OpenFeint"))
		{
			// Takes its enabled state from the score button above, as GUI.enabled is not changed
			// in between.
			openFeint.SubmitAchievement(SUBMIT_ACHIEVEMENT_NUMBER);
		}
		
		// Set GUI.enabled back to the default setting
		GUI.enabled = true;
	}
}
