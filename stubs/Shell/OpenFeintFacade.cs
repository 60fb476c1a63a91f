// Stand-in for the OpenFeint C#->Obj-C++ bridge (sign-in, dashboard, leaderboards, achievements): records and logs each call; Init signs the user in.
using System.Collections.Generic;

public class OpenFeintFacade
{
	// Every call, in order, e.g. "SubmitScore YOUR_SCOREBOARD_ID 42".
	public static List<string> Calls = new List<string>();
	
	private bool initialized;
	private bool userLoggedIn;
	
	public void Init(string appName, string productKey, string productSecret, string gameId)
	{
		Record("Init " + appName + " " + productKey + " " + gameId);
		if (appName == null || productKey == null || productSecret == null || gameId == null)
		{
			UnityEngine.Debug.Log("OpenFeint: missing login data, not initialized");
			return;
		}
		initialized = true;
		// The stand-in has no sign-in dialog: the user is signed in at once.
		userLoggedIn = true;
	}
	
	public bool isInitialized()
	{
		return initialized;
	}
	
	public bool isUserLoggedIn()
	{
		return initialized && userLoggedIn;
	}
	
	public void OpenDashboard()
	{
		Record("OpenDashboard");
	}
	
	public void SubmitScore(string leaderboardId, int score)
	{
		Record("SubmitScore " + leaderboardId + " " + score);
	}
	
	public void SubmitAchievement(int achievementId)
	{
		Record("SubmitAchievement " + achievementId);
	}
	
	private static void Record(string call)
	{
		Calls.Add(call);
		UnityEngine.Debug.Log("OpenFeint: " + call);
	}
}
