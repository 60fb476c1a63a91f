/*
 * Loads a track's asset bundle and builds the race scene from it, one stage at a time. StartGame
 * resets the loading percentage and starts the LoadAssetLevel coroutine, and in the editor Start
 * calls StartGame right away. The coroutine picks the bundle path, waits for the download, then
 * takes optional ID text, a skybox and an orbit object, plus a required ship, out of the bundle.
 * Each stage logs a numbered marker and bumps the shared progress bar in GameController, and the
 * finished download stays in the static DLC field.
 */
using UnityEngine;
using System.Collections;

public class LoadAsset : MonoBehaviour
{
	/// <summary>
	/// Static, so the downloaded bundle stays reachable from other scripts after the coroutine
	/// ends. Each StartGame run replaces it with a new request.
	/// </summary>
	public static WWW DLC;
	public _TRACK  track = _TRACK.Track2; //if in editor, change this track

	public enum _TRACK
	{
		Track2,
		Track3,
		DLC101,
		DLC102,
		DLC103,
		DLC104,
		DLC105,
		DLC106,
		DLC107,
		DLC108,
		DLC109,
		DLC110,
		DLC111,
		DLC112,
		DLC113,
		DLC114,
		DLC115,
		DLC116,
		DLC117,
		DLC118,
		DLC119,
		DLC120,
		DLC121,
		DLC122
	}

	int logCount = 1;  //used for logging in the Load Asset process as a stage marker for easier troubleshooting

	void Start ()
	{
		Debug.Log("LoadAsset Start()");
		// Outside the editor, nothing in this class starts loading, so StartGame has to be called
		// from elsewhere.
		if (Application.isEditor)
		{
			StartGame ("GO");
		}
	}
	
	/// <summary>
	/// A full run logs stage markers 1 to 9 and calls IncrementProgressBar nine times. If the
	/// download fails, the coroutine stops after stage 2 with only two increments.
	/// </summary>
	IEnumerator LoadAssetLevel ()
	{
		Debug.Log("Load Asset Stage " + logCount++ + ": " + Time.realtimeSinceStartup);

		GameController.IncrementProgressBar();

		string docPath = Application.dataPath;
		Debug.Log("docPath: " + docPath );

		if (!Application.isEditor)
		{
			docPath = docPath.Substring(0, docPath.Length - 4) + "/../Documents/";
		}

		else
		{
			// In the editor, dataPath is the project's Assets folder, so bundles are looked up in
			// Assets/_Tracks/.
			docPath = docPath + "/_Tracks/";
		}

		string bundleToLoad;
		if (!Application.isEditor)
		{
			bundleToLoad = "file://" + PlayerPrefs.GetString("AssetBundlePath");
		}
		else
		{
			// Each matching case writes the music path and the display track and artist names to
			// PlayerPrefs before loading. DLC113 to DLC116 have no case and fall to default, so
			// those three keys keep whatever values they already held.
			switch (track)
			{
				case _TRACK.Track2:
					PlayerPrefs.SetString("EditorMusicPath", "Music/King Atom/Hydraulic" );
					PlayerPrefs.SetString("ShowTrackName", "Hydraulic" );
					PlayerPrefs.SetString("ShowArtistName", "King Atom" );
					break;
				case _TRACK.Track3:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Kill the Alarm/Fire Away" );
					PlayerPrefs.SetString("ShowTrackName", "Fire Away" );
					PlayerPrefs.SetString("ShowArtistName", "Kill the Alarm" );
					break;
				case _TRACK.DLC101:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Boston/Smokin" );
					PlayerPrefs.SetString("ShowTrackName", "Smokin'" );
					PlayerPrefs.SetString("ShowArtistName", "Boston" );
					break;
				case _TRACK.DLC102:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Edgar Winter/freeride_edgarwinter_m" );
					PlayerPrefs.SetString("ShowTrackName", "Free Ride" );
					PlayerPrefs.SetString("ShowArtistName", "Edgar Winter" );
					break;
				case _TRACK.DLC103:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Filter/The_Take" );
					PlayerPrefs.SetString("ShowTrackName", "The Take" );
					PlayerPrefs.SetString("ShowArtistName", "Filter" );
					break;
				case _TRACK.DLC104:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Crystal Method/Weapons of Mass Destruction" );
					PlayerPrefs.SetString("ShowTrackName", "Weapons of Mass Distortion" );
					PlayerPrefs.SetString("ShowArtistName", "Crystal Method" );
					break;
				case _TRACK.DLC105:	
					PlayerPrefs.SetString("EditorMusicPath", "Music/Prodigy/Poison" );
					PlayerPrefs.SetString("ShowTrackName", "Poison" );
					PlayerPrefs.SetString("ShowArtistName", "Prodigy" );
					break;
				case _TRACK.DLC106:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Prodigy/Omen" );
					PlayerPrefs.SetString("ShowTrackName", "Omen" );
					PlayerPrefs.SetString("ShowArtistName", "Prodigy" );
					break;
				case _TRACK.DLC107:
					PlayerPrefs.SetString("EditorMusicPath", "Music/All American Rejects/Move Along/03 Move Along" );
					PlayerPrefs.SetString("ShowTrackName", "Move Along" );
					PlayerPrefs.SetString("ShowArtistName", "All American Rejects" );
					break;
				case _TRACK.DLC108:
					PlayerPrefs.SetString("EditorMusicPath", "Music/All American Rejects/Swing Swing/03 Swing Swing" );
					PlayerPrefs.SetString("ShowTrackName", "Swing Swing" );
					PlayerPrefs.SetString("ShowArtistName", "All American Rejects" );
					break;
				case _TRACK.DLC109:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Parry/Asteroid" );
					PlayerPrefs.SetString("ShowTrackName", "Asteroid" );
					PlayerPrefs.SetString("ShowArtistName", "Parry Grip" );
					break;
				case _TRACK.DLC110:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Ordinary Peoples/I Quit" );
					PlayerPrefs.SetString("ShowTrackName", "I Quit" );
					PlayerPrefs.SetString("ShowArtistName", "Ordinary Peoples" );
					break;
				case _TRACK.DLC111:
					PlayerPrefs.SetString("EditorMusicPath", "Music/King Atom/Hydraulic" );
					PlayerPrefs.SetString("ShowTrackName", "Hydraulic" );
					PlayerPrefs.SetString("ShowArtistName", "King Atom" );
					break;
				case _TRACK.DLC112:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Juliette Dagger/Hold My Breath" );
					PlayerPrefs.SetString("ShowTrackName", "Hold My Breath" );
					PlayerPrefs.SetString("ShowArtistName", "Juliette Dagger" );
					break;
				case _TRACK.DLC117:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Parry/The Girl At The Video game Store (CD version)" );
					PlayerPrefs.SetString("ShowTrackName", "Girl at the Video Game Store" );
					PlayerPrefs.SetString("ShowArtistName", "Parry Gripp" );
					break;
				case _TRACK.DLC118:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Parry/ParryGripp_MexicanMash-Up" );
					PlayerPrefs.SetString("ShowTrackName", "Mexican Food Medley" );
					PlayerPrefs.SetString("ShowArtistName", "Parry Gripp" );
					break;
				case _TRACK.DLC119:
					PlayerPrefs.SetString("EditorMusicPath", "Music/SuperTweeker/01 XSFX" );
					PlayerPrefs.SetString("ShowTrackName", "XSFX" );
					PlayerPrefs.SetString("ShowArtistName", "SuperTweeker" );
					break;
				case _TRACK.DLC120:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Airlines/S.A.T.U.R.D.A.Y" );
					PlayerPrefs.SetString("ShowTrackName", "S.A.T.U.R.D.A.Y" );
					PlayerPrefs.SetString("ShowArtistName", "The Airlines" );
					break;
				case _TRACK.DLC121:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Donora/Shout" );
					PlayerPrefs.SetString("ShowTrackName", "Shout" );
					PlayerPrefs.SetString("ShowArtistName", "Donora" );
					break;
				case _TRACK.DLC122:
					PlayerPrefs.SetString("EditorMusicPath", "Music/Say It Twice/The Road You Know" );
					PlayerPrefs.SetString("ShowTrackName", "The Road You Know" );
					PlayerPrefs.SetString("ShowArtistName", "Say It Twice" );
					break;
				default:
					break;
			}
			// The enum value prints as its name. For DLC101 this gives
			// file:<Assets>/_Tracks/DLC101.assetbundle.
			bundleToLoad = "file:" + docPath + track + ".assetbundle";
			
			Debug.Log(bundleToLoad);
		}
		Debug.Log("Load Asset Stage " + logCount++ + " : " + bundleToLoad);

		GameController.IncrementProgressBar();

		DLC = new WWW(bundleToLoad);
		// Suspends the coroutine until the request finishes. On an error the coroutine ends at the
		// next check, so no IDs, skybox or ship are set up.
		yield return DLC;
		
		if (DLC.error != null)
		{
			Debug.Log("ERROR LOADING ASSETBUNDLE: " + DLC.error);
			yield break;
		}
		Debug.Log("Load Asset Stage " + logCount++ + ": " + Time.realtimeSinceStartup + " : ISDONE: " + DLC.isDone + " : ERROR: " + DLC.error + "  BYTES: " + DLC.bytes.Length + "  PROGRESS: " + DLC.progress);

		GameController.IncrementProgressBar();

		// Every object in the bundle is loaded here only so that its name can be logged below.
		Object[] bundleObjects = DLC.assetBundle.LoadAll();

		Debug.Log("Load Asset Stage " + logCount++ + ": " + Time.realtimeSinceStartup);

		GameController.IncrementProgressBar();

		foreach (Object obj in bundleObjects )
		{
			Debug.Log(obj.name);
		}
		
		TextAsset leaderboardID = DLC.assetBundle.Load("leaderboard_id") as TextAsset;
		if (leaderboardID != null)
		{
			// The text splits at the first comma into at most two parts. So "a,b" gives a to most
			// devices and b to iPad1Gen, "a,b,c" gives a and "b,c", and "a" alone gives a to every
			// device.
			string[] stringSplit = leaderboardID.text.Split(new char[] {','}, 2);
			if (stringSplit.Length < 2)
			{
				PlayerPrefs.SetString("Leaderboard ID", stringSplit[0]);
			}
			else
			{
				switch (iPhoneSettings.generation)
				{
				case iPhoneGeneration.iPad1Gen:
					PlayerPrefs.SetString("Leaderboard ID", stringSplit[1]);
					break;
				default:
					PlayerPrefs.SetString("Leaderboard ID", stringSplit[0]);
					break;
				}
			}
			Debug.Log("Leaderboard ID: " + PlayerPrefs.GetString("Leaderboard ID") );
		}
		else
		{
			Debug.LogError("Leaderboard ID: NOT FOUND!!!!");
		}
		Debug.Log("Load Asset Stage " + logCount++ + ": " + Time.realtimeSinceStartup);

		GameController.IncrementProgressBar();

		// Uses the same comma rule as the leaderboard ID and stores the result under "Achievement
		// ID".
		TextAsset achievementID = DLC.assetBundle.Load("achievement_id") as TextAsset;
		if (achievementID != null)
		{
			string[] stringSplit = achievementID.text.Split(new char[] {','}, 2);
			if (stringSplit.Length < 2)
			{
				PlayerPrefs.SetString("Achievement ID", stringSplit[0]);
			}
			else
			{
				switch (iPhoneSettings.generation)
				{
				case iPhoneGeneration.iPad1Gen:
					PlayerPrefs.SetString("Achievement ID", stringSplit[1]);
					break;
				default:
					PlayerPrefs.SetString("Achievement ID", stringSplit[0]);
					break;
				}
			}
			Debug.Log("Achievement ID: " + PlayerPrefs.GetString("Achievement ID") );
		}
		else
		{
			Debug.LogError("Achievement ID: NOT FOUND!!!!");
		}
		Debug.Log("Load Asset Stage " + logCount++ + ": " + Time.realtimeSinceStartup);

		GameController.IncrementProgressBar();

		Material skymat = DLC.assetBundle.Load("Skybox") as Material;
		if (skymat != null)
		{
			// Only runs when the bundle has a Skybox material, and then the scene must contain an
			// object named "Skybox Sphere".
			GameObject.Find("Skybox Sphere").renderer.material = skymat;
		}
		Debug.Log("Load Asset Stage " + logCount++ + ": " + Time.realtimeSinceStartup);

		GameController.IncrementProgressBar();

		// The orbit object is optional and is spawned at the prefab's own position and rotation.
		GameObject orbobj = DLC.assetBundle.Load("Orbit Object") as GameObject;
		if (orbobj != null)
		{
			Instantiate(orbobj);
		}
		Debug.Log("Load Asset Stage " + logCount++ + ": " + Time.realtimeSinceStartup);

		GameController.IncrementProgressBar();

		// Unlike the skybox and orbit object, Ship is not null-checked, so every bundle is
		// expected to contain it. It is placed at the origin.
		GameObject ship = Instantiate(DLC.assetBundle.Load("Ship"), Vector3.zero, Quaternion.identity) as GameObject;
		ship.isStatic = true;

		Debug.Log("Load Asset Stage " + logCount++ + ": " + Time.realtimeSinceStartup);

		GameController.IncrementProgressBar();
	}

	/// <summary>
	/// The msg argument is not read. logCount is not reset here, so a second run continues the
	/// stage numbering from where the last one stopped.
	/// </summary>
	public void StartGame(string msg)
	{
		Debug.Log ("START THE GAME");
		GameController.loadingPercentage = 0f;	//initialize the loading level
		StartCoroutine(LoadAssetLevel());
	}
}
