// Tests of the race jobs (track loading to the in-race screens and scene behaviours), run as a user runs them: the example's track scene booted through Host, typed commands.
// Times are the race clock (TrackRacer.myTimeSinceLevelLoad); the demo chart (Assets/_Tracks/Track2/midiData.txt) is met at about T+10.1 s.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

// Boots Track2 through the example's Host and steps it; shared by RaceJobTests and RaceRuleTests.
static class Race
{
	public static Host Host;

	public static Host Boot(string platform = "editor", string generation = null, string difficulty = null, string scene = "Track2")
	{
		Engine.Fresh();
		GameController.Reset();
		TrackRacer.myTimeSinceLevelLoad = 0f;
		TrackRacer.finishedLevel = false;
		HUDScreenController.Score = 0;
		Host = new Host { Platform = platform, Generation = generation, Scene = scene, PrefsFile = null, Out = TextWriter.Null };
		Host.Boot();
		UnityEngine.Random.seed = 7;
		if (difficulty != null) PlayerPrefs.SetString("Level Difficulty", difficulty);
		Host.Run("mouse 240 160");
		return Host;
	}

	// Device start: the bundle path the native shell would set, then LoadAsset's message.
	public static void StartOnDevice(string bundle)
	{
		Host.Run("pref AssetBundlePath " + bundle);
		Host.Run("send LoadAsset StartGame GO");
		Host.Run("frames 3");
		if (bundle.Contains("racetests-")) File.Delete(bundle);
	}

	public static string Track2Bundle { get { return Path.Combine(Application.dataPath, "_Tracks", "Track2.assetbundle"); } }

	// A copy of the Track2 bundle with some files replaced (name -> text), e.g. a small chart.
	public static string Bundle(params string[] nameAndText)
	{
		string dir = Path.Combine(Path.GetTempPath(), "racetests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		foreach (string f in Directory.GetFiles(Path.Combine(Application.dataPath, "_Tracks", "Track2")))
			File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
		for (int i = 0; i + 1 < nameAndText.Length; i += 2)
			File.WriteAllText(Path.Combine(dir, nameAndText[i]), nameAndText[i + 1]);
		string zip = dir + ".assetbundle";
		ZipFile.CreateFromDirectory(dir, zip);
		Directory.Delete(dir, true);
		return zip;
	}

	public static void Frames(int n) { Host.Run("frames " + n); }

	public static void RunTo(float raceTime)
	{
		for (int guard = (int)(raceTime * 30) + 300; TrackRacer.myTimeSinceLevelLoad < raceTime && guard > 0; guard--)
			Host.Run("frames 1");
		Assert.True(TrackRacer.myTimeSinceLevelLoad >= raceTime, "race clock stuck at " + TrackRacer.myTimeSinceLevelLoad);
	}

	public static void RunUntil(Func<bool> done, int maxFrames = 2400)
	{
		for (int i = 0; i < maxFrames && !done(); i++) Host.Run("frames 1");
		Assert.True(done(), "condition not reached");
	}

	public static TrackRacer Ship
	{
		get { GameObject go = GameObject.Find("Racer"); return go == null ? null : (TrackRacer)go.GetComponent(typeof(TrackRacer)); }
	}

	// The GUIText shown with its anchor at "x,y" (screen pixels), as the host's `screen` prints it.
	public static string TextAt(string xy)
	{
		string tail = "\" [" + xy + "]";
		foreach (string line in Player.ScreenText().Split('\n'))
		{
			int end = line.IndexOf(tail, StringComparison.Ordinal);
			if (line.StartsWith("GUIText \"") && end > 0) return line.Substring(9, end - 9);
		}
		return null;
	}

	public static bool Shows(string text) { return Player.ScreenText().Contains("\"" + text + "\""); }

	public static int Count(string name) { return UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Count(t => t.name == name); }

	public static void NoExceptions() { Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Exception")); }
}

public class RaceJobTests
{
	[Fact]
	public void track_loads_in_the_editor_on_an_iPad_and_stops_on_a_missing_bundle()
	{
		Race.Boot();
		Race.Frames(1);
		Assert.Equal(0.1f, GameController.loadingPercentage, 3);	// two stages before the download
		Race.Frames(2);
		Assert.Equal("Hydraulic", PlayerPrefs.GetString("ShowTrackName"));
		Assert.Equal("King Atom", PlayerPrefs.GetString("ShowArtistName"));
		Assert.Equal("1001", PlayerPrefs.GetString("Leaderboard ID"));
		Assert.Equal("2001", PlayerPrefs.GetString("Achievement ID"));
		Assert.NotNull(Race.Ship);
		Assert.Equal(1f, GameController.loadingPercentage, 3);		// 9 loader + 11 racer stages
		Race.NoExceptions();

		Race.Boot("iphone", "iPad1Gen");
		Race.Frames(3);
		Assert.Null(Race.Ship);	// a device waits for StartGame
		Race.StartOnDevice(Race.Track2Bundle);
		Assert.Equal("1002", PlayerPrefs.GetString("Leaderboard ID"));
		Assert.Equal("2002", PlayerPrefs.GetString("Achievement ID"));
		Assert.NotNull(Race.Ship);
		Race.NoExceptions();

		Race.Boot("iphone");
		Race.StartOnDevice("/nonexistent/Track2.assetbundle");
		Assert.Contains(Debug.Lines, l => l.Contains("ERROR LOADING ASSETBUNDLE"));
		Assert.Null(Race.Ship);
		Assert.False(PlayerPrefs.HasKey("Leaderboard ID"));
		Assert.Equal(0.1f, GameController.loadingPercentage, 3);
	}

	[Fact]
	public void race_countdown_hits_misses_rings_and_finish_line()
	{
		Race.Boot(difficulty: "Medium");
		Race.RunTo(1f);
		var strips = UnityEngine.Object.FindObjectsOfType(typeof(MeshFilter)).Cast<MeshFilter>()
			.Where(m => m.name == "Track Piece(Clone)").SelectMany(m => m.mesh.vertices).ToList();
		Assert.All(((MeshFilter)Race.Ship.path.GetComponent(typeof(MeshFilter))).sharedMesh.vertices, v => Assert.Contains(v, strips));	// the strips cover the whole track
		GUIText status = (GUIText)GameObject.Find("Status Text").GetComponent(typeof(GUIText));
		Assert.Equal("\"Hydraulic\"\nKing Atom", status.text);
		Race.RunTo(5f);
		Assert.Equal("READY", status.text);
		Race.RunTo(7f);
		Assert.Equal("SET", status.text);
		Race.RunTo(8.5f);
		Assert.Equal("GO!", status.text);

		Race.RunTo(17.1f);	// 12 centre hits: 9 x 100, then 3 x 200 at x2, plus the running-streak bonus 0..11
		Assert.Equal(12, HUDScreenController.Streak);
		Assert.Equal(1566, HUDScreenController.Score);
		Race.RunTo(19.1f);	// two outer-lane misses
		Assert.Equal(0, HUDScreenController.Streak);
		Assert.Equal(0, HUDScreenController.CurrentStreak);
		Assert.Equal(1566, HUDScreenController.Score);
		Assert.Equal(12, HUDScreenController.ScoredNumBalls);
		Race.RunTo(26f);	// 6 hits back at x1
		Assert.Equal(2181, HUDScreenController.Score);
		Race.RunTo(29.5f);	// the jump's two rings, 1000 each at x1
		Assert.Equal(2, HUDScreenController.ScoredNumRings);
		Assert.Equal(4181, HUDScreenController.Score);

		Assert.False(TrackRacer.finishedLevel);
		Race.RunUntil(() => TrackRacer.finishedLevel);
		Assert.InRange(TrackRacer.myTimeSinceLevelLoad, 45f, 50f);
		Assert.Equal(6683, HUDScreenController.Score);
		Assert.Equal(39, HUDScreenController.ScoredNumBalls);
		Assert.Equal(45, HUDScreenController.TotalNumBalls);
		Assert.Equal(2, HUDScreenController.TotalNumRings);
		Race.Frames(5);
		Assert.Equal("CONGRATULATIONS!", status.text);
		Race.NoExceptions();
	}

	// Chart: T9 n31 selects billboard 0, T9.5 n58 fades it in, T13 n57 switches it off; T19 n32 selects billboard 1,
	// T19.5 n60 slides it in from the left, T25.8 n61 slides it out. Music time = race time - 8.3.
	[Fact]
	public void billboards_are_switched_faded_and_slid_by_their_events()
	{
		Race.Boot();
		Race.RunTo(17.5f);
		GameObject b0 = Race.Ship.BillboardObjects[0], b1 = Race.Ship.BillboardObjects[1];
		Func<GameObject, float> alpha = b => ((GUITexture)b.GetComponent(typeof(GUITexture))).color.a;
		Assert.False(b0.active);
		Assert.False(b1.active);

		Race.RunTo(18.8f);	// about 30 frames into the fade at 0.01 a frame
		Assert.True(b0.active);
		Assert.InRange(alpha(b0), 0.2f, 0.45f);
		Race.RunTo(21.1f);
		Assert.True(b0.active);
		Assert.InRange(alpha(b0), 0.9f, 1f);
		Race.RunTo(21.6f);
		Assert.False(b0.active);
		Assert.False(b1.active);

		Race.RunTo(27.6f);
		Assert.False(b1.active);
		Race.RunTo(28.4f);	// slid in: x 0 -> 0.5 at 0.05 a frame
		Assert.True(b1.active);
		Assert.Equal(1f, alpha(b1));
		Assert.Equal(0.5f, b1.transform.position.x, 3);
		Race.RunTo(33.9f);
		Assert.True(b1.active);
		Race.RunTo(35f);	// slid out to the left and switched off
		Assert.False(b1.active);
		Assert.True(b1.transform.position.x <= 0.001f);
		Assert.False(b0.active);

		Race.Boot(scene: "Track3");	// Track3's billboards show in the same place
		Race.RunTo(18.8f);
		Assert.Contains("GUITexture \"Billboard1\" [120,200,240,80]", Player.ScreenText());
		Assert.Contains("AudioSource \"Music Track 1\" \"Fire Away\"", Player.ScreenText());	// its own song (EditorMusicPath)
	}

	[Fact]
	public void HUD_counts_the_score_up_shows_the_multiplier_pauses_and_ends_on_the_stats_screen()
	{
		Race.Boot(difficulty: "Medium");
		Race.RunUntil(() => HUDScreenController.Score > 0);
		int shown = int.Parse(Race.TextAt("24,293.5"));
		Assert.InRange(shown, 1, HUDScreenController.Score - 1);	// counting up, not jumping
		Race.RunTo(17.1f);
		Assert.Equal("x2", Race.TextAt("128,293.5"));
		Race.RunTo(19.1f);
		Assert.Equal("x1", Race.TextAt("128,293.5"));
		Race.RunTo(26f);
		Assert.Equal("2,181", Race.TextAt("24,293.5"));

		Race.Host.Run("click 448 288");
		Race.Host.Run("mouse 240 160");
		Assert.True(GameController.paused);
		Assert.True(Race.Shows("PAUSE MENU"));
		Race.Host.Run("click 414 40");
		Assert.False(GameController.paused);

		Race.RunUntil(() => TrackRacer.finishedLevel);
		Race.Frames(2);
		Assert.True(Race.Shows("YOUR SCORE: "));
		Assert.True(Race.Shows("CONTINUE"));
		Race.NoExceptions();

		Race.Boot("iphone", "iPhone3G");	// not advanced: the score shows at once, and exactly
		Race.StartOnDevice(Race.Track2Bundle);
		Race.RunUntil(() => HUDScreenController.Score > 0);
		Race.Frames(1);
		Assert.Equal(HUDScreenController.Score.ToString(), Race.TextAt("24,293.5"));
	}

	[Fact]
	public void game_over_states_keep_their_result_and_load_level_0()
	{
		foreach (int state in new[] { 1, 2, 3 })
		{
			Race.Boot();
			Race.RunTo(3f);
			if (state == 1) GameController.ShowGameOverWin();
			else if (state == 2) GameController.ShowGameOverBestTime();
			else GameController.ShowGameOverLose();
			Race.Frames(5);
			Assert.Equal(state, GameController.gameOverState);
			Assert.Equal(0, Application.loadedLevel);
			Assert.Contains("FrontEnd", Player.LoadedSceneNames);
			Assert.Null(GameObject.Find("Downloading Fill"));	// level 0: no progress bar
			Race.NoExceptions();
		}
	}

	[Fact]
	public void pause_screen_resumes_sets_the_sliders_and_quits_after_confirming()
	{
		Race.Boot(difficulty: "Medium");
		Race.RunTo(10f);
		Assert.Contains("AudioSource \"Music Track 1\" \"Hydraulic\" volume=0.7", Player.ScreenText());	// on the notes: 1 x music level
		Race.Host.Run("click 448 288");
		Race.Host.Run("mouse 240 160");
		Assert.True(Race.Shows("PAUSE MENU"));
		Assert.DoesNotContain("\"Music Track 1\"", Player.ScreenText());
		float paused = TrackRacer.myTimeSinceLevelLoad;

		foreach (string cmd in new[] { "press 366 226", "drag 328 226", "release 328 226",	// music knob 0.7 -> 0.5
			"press 386 174", "drag 300 174", "release 300 174",								// SFX 0.8 -> 68/192
			"press 328 122", "drag 400 122", "release 400 122" })							// sensitivity 0.5 -> 0.875
			Race.Host.Run(cmd);
		Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicLevel"), 3);
		Assert.Equal(68f / 192f, PlayerPrefs.GetFloat("SoundLevel"), 3);
		Assert.Equal(0.875f, PlayerPrefs.GetFloat("Sensitivity"), 3);

		Race.Host.Run("click 66 40");
		Assert.True(Race.Shows("Return to menus.\\nAre you sure?"));
		Race.Host.Run("click 161 138");	// NO: gone from the screen of that frame
		Assert.False(Race.Shows("Return to menus.\\nAre you sure?"));
		Assert.True(Race.Shows("PAUSE MENU"));
		Assert.Equal(paused, TrackRacer.myTimeSinceLevelLoad);

		Race.Host.Run("click 414 40");	// RESUME
		Race.Host.Run("mouse 240 160");
		Race.Frames(3);
		Assert.False(GameController.paused);
		Assert.False(Race.Shows("PAUSE MENU"));
		Assert.True(TrackRacer.myTimeSinceLevelLoad > paused);
		Assert.Contains("AudioSource \"Music Track 1\" \"Hydraulic\" volume=0.5", Player.ScreenText());	// at the new music level
		Race.Host.Run("mouse 470 160");	// off the notes: half
		Race.RunTo(TrackRacer.myTimeSinceLevelLoad + 6f);
		Assert.Contains("AudioSource \"Music Track 1\" \"Hydraulic\" volume=0.25", Player.ScreenText());
		Race.Host.Run("mouse 240 160");

		Race.Host.Run("pause");			// an app pause opens it too
		Race.Frames(2);
		Assert.True(GameController.paused);
		Assert.True(Race.Shows("PAUSE MENU"));
		Race.Host.Run("click 66 40");
		Race.Host.Run("click 298 138");	// YES
		Race.Frames(3);
		Assert.Equal(1, GameController.gameOverState);
		Assert.Equal(0, Application.loadedLevel);
		Assert.True(Race.Shows("SKIP"));	// the front end's returning-from-a-level start
		Assert.Contains("FrontEnd", Player.LoadedSceneNames);
		Race.NoExceptions();

		Race.Boot("iphone");	// an app pause while the device still waits for StartGame: nothing to pause yet
		Race.Host.Run("pause");
		Race.Frames(2);
		Assert.False(GameController.paused);
		Race.NoExceptions();
	}

	[Fact]
	public void stats_screen_counts_up_saves_the_high_score_and_continues_to_the_front_end()
	{
		Race.Boot(difficulty: "Medium");
		PlayerPrefs.SetString("TrackID", "2");
		PlayerPrefs.SetInt("HighScoreTrack2-Medium", 5000);
		Race.RunUntil(() => TrackRacer.finishedLevel);
		Race.Frames(1);
		Assert.True(Race.Shows("YOUR SCORE: "));
		Assert.Equal(6683, PlayerPrefs.GetInt("HighScoreTrack2-Medium"));
		Assert.Contains("Leaderboard id set to 1001", Debug.Lines);
		Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Achievement id set to"));	// 39 of 45 spheres

		Race.Frames(44);	// 1.5 s of the 3 s count
		int half = int.Parse(Race.TextAt("276,250").Replace(",", ""));
		Assert.InRange(half, 3000, 3700);
		Race.Frames(50);
		Assert.Equal("6,683", Race.TextAt("276,250"));
		Assert.Equal("86%", Race.TextAt("276,216"));
		Assert.Equal("100%", Race.TextAt("276,182"));
		Assert.Equal("x2", Race.TextAt("276,148"));
		Assert.Equal("12", Race.TextAt("276,114"));

		Race.Host.Run("click 240 50");	// CONTINUE
		Race.Frames(3);
		Assert.Equal(0, Application.loadedLevel);
		Assert.True(Race.Shows("SKIP"));	// the front end's returning-from-a-level start

		// A second, worse run (steering hard left) keeps the old high score.
		Race.Boot(difficulty: "Medium");
		PlayerPrefs.SetString("TrackID", "2");
		PlayerPrefs.SetInt("HighScoreTrack2-Medium", 6683);
		Race.Host.Run("mouse 0 160");
		Race.RunUntil(() => TrackRacer.finishedLevel);
		Race.Frames(1);
		Assert.True(HUDScreenController.Score < 6683);
		Assert.Equal(6683, PlayerPrefs.GetInt("HighScoreTrack2-Medium"));
		Race.Frames(94);
		Assert.Equal("x1", Race.TextAt("276,148"));	// never left x1
		Race.NoExceptions();
	}

	class Root : ALViewController
	{
		public override void LoadView() { _view = new ALView("Root"); }
	}

	[Fact]
	public void loading_screen_loads_its_level_with_a_tip_and_a_progress_bar()
	{
		Race.Boot("iphone");
		var nav = new ALNavigationController(null, new Root());
		var loading = new LoadingScreenController();
		loading.levelToLoad = 3;
		nav.PushViewController(loading);
		nav.Update();
		Race.Frames(1);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Contains(LoadingScreenController.tips, tip => Race.Shows(tip));
		Assert.DoesNotContain("ProgressFill", Player.ScreenText());	// hidden until progress is reported

		Race.Host.Run("pref AssetBundlePath " + Path.Combine(Application.dataPath, "_Tracks", "Track3.assetbundle"));
		Race.Host.Run("send LoadAsset StartGame GO");
		GUITexture fill = (GUITexture)GameObject.Find("Downloading Fill").GetComponent(typeof(GUITexture));
		Assert.True(fill.gameObject.active);
		Assert.Equal(150f * 0.1f, fill.pixelInset.width, 2);	// two stages done
		Race.Frames(1);
		Assert.True(GameController.loadingPercentage > 0.5f);
		Assert.Equal(150f * GameController.loadingPercentage, fill.pixelInset.width, 2);
		Race.Frames(2);	// the race starts and removes the loading screen
		Assert.Null(GameObject.Find("Loading Screen"));
		Race.NoExceptions();
	}

	[Fact]
	public void tap_to_calibrate_moves_the_calibration_by_the_averaged_tilt()
	{
		GameController.calibrationX = GameController.calibrationY = 0f;
		try
		{
			Race.Boot("iphone");
			Race.StartOnDevice(Race.Track2Bundle);
			Race.RunTo(9f);
			Race.Host.Run("pause");
			Race.Frames(30);
			Assert.True(Race.Shows("Tap to calibrate"));
			Assert.Contains("DrawTexture \"CalibrationBullet\" [208,24,64,64]", Player.ScreenText());

			Race.Host.Run("tilt 0.21 -0.31 -0.9");
			Race.Frames(90);
			// marker: x by -tilt.y * 40, y (GUI, down) by tilt.x * 12
			Assert.Contains("DrawTexture \"CalibrationBullet\" [220,22,64,64]", Player.ScreenText());
			Race.Host.Run("click 240 56");
			Assert.Equal(-0.21f, GameController.calibrationX, 3);
			Assert.Equal(0.31f, GameController.calibrationY, 3);
			Race.Frames(90);
			Assert.Contains("DrawTexture \"CalibrationBullet\" [208,24,64,64]", Player.ScreenText());
			Race.NoExceptions();
		}
		finally
		{
			GameController.calibrationX = GameController.calibrationY = 0f;
		}
	}

	static int UnderCamera(string name)
	{
		Transform cam = Camera.main.transform;
		int n = 0;
		for (int i = 0; i < cam.childCount; i++) if (cam.GetChild(i).name == name) n++;
		return n;
	}

	[Fact]
	public void a_new_multiplier_brings_chevrons_sparks_and_fireworks_until_it_drops_to_0()
	{
		Race.Boot(difficulty: "Medium");	// the editor emulates an iPhone 3GS: advanced
		var seen = new System.Collections.Generic.HashSet<Transform>();
		Func<int> launched = () => UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>()
			.Count(t => t.parent == null && t.name.StartsWith("Particle Event Fireworks") && seen.Add(t));
		Race.RunTo(15f);
		launched();	// the race's own warm-up copy
		Assert.Equal(0, UnderCamera("Chevron Parent(Clone)"));

		Race.RunUntil(() => HUDScreenController.Streak == 10);	// the 10th hit: multiplier 1 -> 2 chevrons
		int during = 0;
		for (int i = 0; i < 8; i++) { Race.Frames(1); during += launched(); }
		Assert.Equal(2, UnderCamera("Chevron Parent(Clone)"));
		Assert.Equal(2, UnderCamera("Fanfare Parent(Clone)"));
		while (HUDScreenController.Streak > 0) { Race.Frames(1); during += launched(); }	// until the first miss
		Assert.True(during >= 4, "fireworks while x2 lasted: " + during);	// batches of 2 within 1 s each

		Race.RunTo(TrackRacer.myTimeSinceLevelLoad + 1.5f);	// the queued batch drains
		launched();
		int after = 0;
		for (float end = TrackRacer.myTimeSinceLevelLoad + 8f; TrackRacer.myTimeSinceLevelLoad < end; ) { Race.Frames(1); after += launched(); }
		Assert.Equal(0, after);

		// A device that is not advanced gets one chevron and no sparks.
		Race.Boot();
		Race.RunTo(3f);
		var fx = (MultiplierEffect)GameObject.Find("MultiplierFX").GetComponent(typeof(MultiplierEffect));
		fx.FxSetMultiplier(3, 120f, false);
		Race.Frames(15);
		Assert.Equal(1, UnderCamera("Chevron Parent(Clone)"));
		Assert.Equal(0, UnderCamera("Fanfare Parent(Clone)"));
		Race.NoExceptions();

		Race.Boot(difficulty: "Medium");	// a scene without MultiplierFX: a miss still resets the streak
		UnityEngine.Object.Destroy(GameObject.Find("MultiplierFX"));
		Race.RunTo(19.1f);
		Assert.Equal(0, HUDScreenController.Streak);
		Race.NoExceptions();
	}

	[Fact]
	public void scene_behaviours_pulse_face_lock_emit_late_destruct_rotate_and_fly()
	{
		Race.Boot();
		Race.RunTo(1f);
		Transform fly = GameObject.Find("Flythrough Controller").transform;
		Vector3 flyAt = fly.position;
		Transform orbit = GameObject.Find("Orbit Object(Clone)").transform;
		float orbitY = orbit.eulerAngles.y;
		Race.RunTo(2f);
		Assert.True(Vector3.Distance(flyAt, fly.position) > 10f);	// circling during the intro
		Assert.InRange(Mathf.Repeat(orbit.eulerAngles.y - orbitY, 360f), 2.9f, 3.2f);	// 3 degrees a second

		// PulseScale follows the beat (the race holds the beat level while paused).
		GameController.Pause();
		GameController.musicBeatLevel = 0.4f;
		Race.Frames(1);
		Assert.Equal(2.4f, GameObject.Find("Pulse Orb").transform.localScale.x, 4);
		GameController.Resume();

		Transform beacon = GameObject.Find("Locked Beacon").transform;
		beacon.position = new Vector3(1, 2, 3);
		beacon.rotation = Quaternion.Euler(30, 40, 50);
		var looker = new GameObject("Looker");
		looker.AddComponent(typeof(LookAtCamera));
		looker.transform.position = Camera.main.transform.position + new Vector3(100, 0, 0);
		var doomed = new GameObject("Doomed");
		((AutoDestruct)doomed.AddComponent(typeof(AutoDestruct))).lifeSpan = 1f;
		Race.RunTo(2.8f);
		Assert.NotNull(GameObject.Find("Doomed"));
		Race.RunTo(10f);	// DelayedEmit started late in the game
		var late = (DelayedEmit)new GameObject("Late Emitter").AddComponent(typeof(DelayedEmit));
		late.FirstEffect = (GameObject)Resources.Load("FX/Particles/Firework Burst");
		late.SecondEffect = (GameObject)Resources.Load("FX/Particles/Firework Sparks");
		late.delay = 0.5f;
		Race.Frames(1);
		Func<bool> sparks = () => ((ParticleEmitter)GameObject.Find("Firework Sparks(Clone)").GetComponent(typeof(ParticleEmitter))).emit;
		Assert.True(((ParticleEmitter)GameObject.Find("Firework Burst(Clone)").GetComponent(typeof(ParticleEmitter))).emit);
		Race.Frames(12);
		Assert.False(sparks());
		Race.Frames(6);
		Assert.True(sparks());

		Assert.Equal(new Vector3(1, 2, 3), beacon.position);
		Assert.Equal(Quaternion.identity, beacon.rotation);
		Vector3 toCamera = (Camera.main.transform.position - looker.transform.position).normalized;
		Assert.True(Vector3.Dot(looker.transform.forward, toCamera) > 0.99f);
		Assert.Null(GameObject.Find("Doomed"));
		Race.NoExceptions();
	}
}
