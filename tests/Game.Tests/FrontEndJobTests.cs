// Front-end job tests (menus, news, ads, the plug-in test screens) and the news reply rules, run through the example's scenes and Host
// the way a user does: typed command lines, clicks on the buttons the screen shows, a news server stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>A booted Host on a temp prefs file, talking to a news server stand-in on a free local port.</summary>
sealed class FrontEnd : IDisposable
{
	public readonly NewsServer Server = new NewsServer { Log = _ => { } };
	/// <summary>
	/// Each FrontEnd gets a new file, so no two tests share saved prefs. The file survives reboots
	/// within one test, and Dispose deletes it.
	/// </summary>
	public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "frontend-" + Guid.NewGuid().ToString("N") + ".prefs");
	public Host Host;

	public FrontEnd(string rawReply = null, bool serverDown = false)
	{
		Server.RawReply = rawReply;
		Server.NewsLink = "http://127.0.0.1/from-server";
		Server.Start(FreePort());
		if (serverDown)
			Server.Stop();
	}

	/// <summary>
	/// Port 0 lets the OS pick a free loopback port. The listener stops straight away so the news
	/// server can bind that number.
	/// </summary>
	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/// <summary>Boots (again) on the same prefs file; optional prefs lines ("key\ttype\tvalue") are written first.</summary>
	public FrontEnd Boot(string scene = "0", params string[] prefsLines)
	{
		// Lines are appended before the boot so Host reads them on start. Earlier saves in the
		// same file remain, which lets a second Boot see the first run's prefs.
		if (prefsLines.Length > 0)
			File.AppendAllLines(PrefsFile, prefsLines);
		// Each boot resets the engine and both call logs, so later assertions see only calls made
		// after this boot.
		Engine.Fresh();
		OpenFeintFacade.Calls.Clear();
		AndroidJavaObject.Calls.Clear();
		Host = new Host { Scene = scene, PrefsFile = PrefsFile, Server = "http://127.0.0.1:" + Server.Port, Out = TextWriter.Null };
		Host.Boot();
		return this;
	}

	public FrontEnd Run(params string[] lines)
	{
		foreach (string line in lines)
			Host.Run(line);
		return this;
	}

	public string Screen { get { return Player.ScreenText(); } }

	/// <summary>Clicks the middle of the item drawn with this kind and label ("Button", "TextField", ...).</summary>
	public FrontEnd Click(string label, string kind = "Button")
	{
		// Finds the first screen line of the form Button "label" [x,y,w,h] and clicks its centre;
		// a button at [10,-12,460,47] is clicked at (240, 11.5). The label is regex-escaped, so
		// dots or brackets in it match literally.
		var m = Regex.Match(Screen, "^" + kind + " \"" + Regex.Escape(label) + "\" \\[([-\\d.]+),([-\\d.]+),([-\\d.]+),([-\\d.]+)\\]", RegexOptions.Multiline);
		Assert.True(m.Success, kind + " \"" + label + "\" not on screen:\n" + Screen);
		float[] r = Enumerable.Range(1, 4).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
		return Run(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", r[0] + r[2] / 2, r[1] + r[3] / 2));
	}

	/// <summary>Clicks a slider (by its order on screen) at a fraction of its width.</summary>
	public FrontEnd Slide(int index, float fraction)
	{
		// Sliders are counted in screen order. The click lands at the given fraction of the width
		// and at mid height, so a slider at x 100, width 200, clicked at 0.25 gets x 150. An index
		// past the last slider throws.
		var m = Regex.Matches(Screen, "^Slider \\[([-\\d.]+),([-\\d.]+),([-\\d.]+),([-\\d.]+)\\]", RegexOptions.Multiline)[index];
		float[] r = Enumerable.Range(1, 4).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
		return Run(string.Format(CultureInfo.InvariantCulture, "click {0} {1}", r[0] + r[2] * fraction, r[1] + r[3] / 2));
	}

	/// <summary>Runs frames until the condition holds (network replies arrive in real time); false after 5 s.</summary>
	public bool Until(Func<bool> condition)
	{
		// Each pass runs one frame and then sleeps 5 ms, so a reply that never comes costs roughly
		// 1000 passes before false.
		var deadline = DateTime.UtcNow.AddSeconds(5);
		while (!condition())
		{
			if (DateTime.UtcNow > deadline)
				return false;
			Player.Frame();
			Thread.Sleep(5);
		}
		return true;
	}

	public List<Dictionary<string, string>> Impressions
	{
		// Copies the list while holding its lock, so callers work on a snapshot.
		get { lock (Server.Impressions) return Server.Impressions.ToList(); }
	}

	/// <summary>First run: Settings saves once (toggle2 differs from its unsaved state), which downloads the
	/// news; Back, then wait until the main menu shows the news button with its final text.</summary>
	public string NewsAfterFirstSettingsSave()
	{
		// wait 2 lets the menu appear. The Settings visit and Back make the one save that starts
		// the download, and Until then waits for the Loading News text to go.
		Run("wait 2").Click("Settings").Run("wait 1").Click("Back").Run("wait 1");
		Assert.True(Until(() => Screen.Contains("Button \"Start Game\"") && !Screen.Contains("Loading News")), Screen);
		// The news button is picked by its fixed rect [10,-12,460,47]. Its label is returned as
		// drawn, with line breaks still written as backslash-n.
		return Regex.Match(Screen, "^Button \"(.*)\" \\[10,-12,460,47\\]", RegexOptions.Multiline).Groups[1].Value;
	}

	public void Dispose()
	{
		Server.Stop();
		PlayerPrefs.FilePath = null;
		File.Delete(PrefsFile);
	}
}

/// <summary>
/// Each fact holds its FrontEnd in a using block, so the server stops and the prefs file is deleted
/// even when an assertion fails.
/// </summary>
public class FrontEndJobTests
{
	[Fact]
	public void launch_posts_download_then_launch_counts_launches_seeds_levels_and_shows_the_main_menu()
	{
		using (var fe = new FrontEnd())
		{
			fe.Boot().Run("frames 1");
			Assert.Contains("DrawTexture \"\" [0,0,480,320]", fe.Screen);	// the fader covers the screen at first
			fe.Run("wait 2");
			Assert.True(fe.Until(() => fe.Impressions.Count == 1));
			Assert.Equal("download", fe.Impressions[0]["X_AL_OP"]);
			Assert.Equal("100", fe.Impressions[0]["X_AL_APP_VERSION"]);
			Assert.Equal(1, PlayerPrefs.GetInt("LaunchCount"));
			Assert.Equal(new[] { 0, 0, -1 }, Enumerable.Range(0, 3).Select(n => PlayerPrefs.GetInt("LevelStatus" + n)));
			foreach (string item in new[] { "DrawTexture \"TitleMainMenu\"", "Button \"Start Game\"", "Button \"Settings\"", "Button \"Info\"", "Button \"Welcome!\"" })
				Assert.Contains(item, fe.Screen);
			Assert.DoesNotContain("DrawTexture \"\" [0,0,480,320]", fe.Screen);	// faded out
			Assert.True(MusicController.inst.audio.isPlaying);

			fe.Run("quit").Boot("0", "MusicLevel\tf\t0.4").Run("wait 2");
			Assert.Contains("AudioSource \"Main Menu Music(Clone)\" \"Menu Music\" volume=0.4", fe.Screen);	// at the saved level
			Assert.True(fe.Until(() => fe.Impressions.Count == 2));
			Assert.Equal("launch", fe.Impressions[1]["X_AL_OP"]);
			Assert.Equal(2, PlayerPrefs.GetInt("LaunchCount"));
		}
	}

	[Fact]
	public void locked_track_high_score_choices_saved_play_impression_and_additive_track_load()
	{
		using (var fe = new FrontEnd())
		{
			// Start Game and Settings overlap here: only the one drawn first (Start Game) takes the press.
			fe.Boot("0", "HighScoreTrackTrack2-Medium\ti\t4321").Run("wait 2", "click 240 178", "wait 1");
			Assert.DoesNotContain("SETTINGS", fe.Screen);
			Assert.Contains("DrawTexture \"Level_Track3\"", fe.Screen);	// opens on the latest unlocked track
			fe.Run("click 440 160", "wait 1");
			Assert.Contains("DrawTexture \"Level_DLC101\"", fe.Screen);
			Assert.Contains("Button \"Locked\"", fe.Screen);
			fe.Run("click 40 160", "wait 0.5", "click 40 160", "wait 1").Click("Next").Run("wait 1");
			Assert.Contains("Label \"\\n\\nHighScore: 4321\"", fe.Screen);
			fe.Click("Next").Run("wait 1").Click("Play").Run("mouse 240 160", "wait 3");

			Assert.Equal("Track2", PlayerPrefs.GetString("TrackID"));
			Assert.Equal("Hydraulic", PlayerPrefs.GetString("TrackTitle"));
			Assert.Equal("King Atom", PlayerPrefs.GetString("TrackArtist"));
			Assert.Equal("Medium", PlayerPrefs.GetString("Level Difficulty"));
			Assert.Equal("tilt", PlayerPrefs.GetString("Steering Type"));
			Assert.True(fe.Until(() => fe.Impressions.Any(i => i["X_AL_OP"] == "play")));
			var play = fe.Impressions.First(i => i["X_AL_OP"] == "play");
			Assert.Equal(new[] { "0", "Medium", "tilt" }, new[] { play["X_AL_TRACK_ID"], play["X_AL_DIFFICULTY"], play["X_AL_CONTROL_TYPE"] });
			// With additive loading, the FrontEnd scene stays loaded under Track2, but its Menu
			// Level object is gone.
			Assert.Equal(new[] { "FrontEnd", "Track2" }, Player.LoadedSceneNames);
			Assert.Null(GameObject.Find("Menu Level"));
			Assert.Equal("Track2", GameObject.FindWithTag("Level").name);
			Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith("MobclixPluginActivity.HideBannerAd()"));
		}
	}

	[Fact]
	public void with_additive_loading_off_play_hands_off_through_Blank_to_the_track()
	{
		using (var fe = new FrontEnd())
		{
			fe.Boot();
			((StandardGUI)UnityEngine.Object.FindObjectOfType(typeof(StandardGUI))).loadLevelsAdditively = false;
			fe.Run("wait 2").Click("Start Game").Run("wait 1", "click 40 160", "wait 1").Click("Next").Run("wait 1")
				.Click("Next").Run("wait 1").Click("Play").Run("mouse 240 160", "wait 3");
			Assert.Equal("Track2", PlayerPrefs.GetString("Level To Load"));
			Assert.Equal(new[] { "Track2" }, Player.LoadedSceneNames);
			Assert.Equal("Track2", GameObject.FindWithTag("Level").name);
			Assert.Null(GameObject.Find("StandardGUI"));
		}
	}

	[Fact]
	public void settings_sliders_are_saved_on_leaving_and_reinitialise_music_and_ui_sound()
	{
		using (var fe = new FrontEnd())
		{
			fe.Boot().Run("wait 2").Click("Settings").Run("wait 1");
			Assert.Contains("Label \"SETTINGS\"", fe.Screen);
			// Slider 0 is music, 1 is sound and 2 is sensitivity. Escape leaves the page, which
			// saves all three, applies them to the music source and the UI sound, and writes the
			// tab-separated line to the prefs file.
			fe.Slide(0, 0.25f).Slide(1, 0.5f).Slide(2, 0.75f).Run("key Escape", "wait 1");

			Assert.Contains("Button \"Start Game\"", fe.Screen);
			Assert.Equal(0.25f, PlayerPrefs.GetFloat("MusicLevel"), 2);
			Assert.Equal(0.5f, PlayerPrefs.GetFloat("SoundLevel"), 2);
			Assert.Equal(0.75f, PlayerPrefs.GetFloat("Sensitivity"), 2);
			Assert.Contains("AudioSource \"Main Menu Music(Clone)\" \"Menu Music\" volume=0.25", fe.Screen);
			Assert.Equal(0.5f, AudioController.inst.volume, 2);
			Assert.Contains("MusicLevel\tf\t0.25", File.ReadAllText(fe.PrefsFile));
		}
	}

	[Fact]
	public void on_android_the_pickers_read_the_streaming_assets_and_play_hides_the_banner()
	{
		// The platform is switched after Boot, so only the menus run as Android; one step left
		// from the first track still shows Track2.
		using (var fe = new FrontEnd())
		{
			fe.Boot();
			Application.SetPlatform(RuntimePlatform.Android);
			fe.Run("wait 2").Click("Start Game").Run("wait 1", "click 40 160", "wait 1");
			Assert.Contains("DrawTexture \"Level_Track2\"", fe.Screen);
			fe.Click("Next").Run("wait 1").Click("Next").Run("wait 1").Click("Play").Run("wait 3");
			Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith("MobclixPluginActivity.HideBannerAd()"));
			Assert.Equal(new[] { "FrontEnd", "Track2" }, Player.LoadedSceneNames);
		}
	}

	/// <summary>
	/// The first info page shows at once with the version label. After 5 more seconds the second
	/// page appears, with its y matched loosely as 80 to 89.x. Credits and two Backs return to the
	/// menu.
	/// </summary>
	[Fact]
	public void info_pages_advance_on_their_timer_with_the_version_then_credits_and_back()
	{
		using (var fe = new FrontEnd())
		{
			fe.Boot().Run("wait 2").Click("Info").Run("wait 0.5");
			Assert.Contains("Label \"INSTRUCTIONS\"", fe.Screen);
			Assert.Contains("DrawTexture \"Info_1\" [80,87,320,145]", fe.Screen);
			Assert.Contains("Label \"         (V1.0.0)\"", fe.Screen);
			Assert.DoesNotContain("Info_2", fe.Screen);
			fe.Run("wait 5");
			Assert.Matches("DrawTexture \"Info_2\" \\[80,8[0-9.]+,320,145\\] alpha=1", fe.Screen);

			fe.Click("Credits").Run("wait 1");
			Assert.Contains("Label \"CREDITS\"", fe.Screen);
			Assert.Contains("DrawTexture \"Credits_1\"", fe.Screen);
			fe.Click("Back").Run("wait 1");
			Assert.Contains("Label \"INSTRUCTIONS\"", fe.Screen);
			fe.Click("Back").Run("wait 1");
			Assert.Contains("Button \"Start Game\"", fe.Screen);
		}
	}

	/// <summary>
	/// The news button opens a confirm popup whose Yes opens the link the server sent. Escape opens
	/// the quit popup; No closes it without quitting, and Yes requests quit and ends the Host.
	/// </summary>
	[Fact]
	public void quit_popup_no_closes_yes_quits_and_news_popup_opens_the_servers_link()
	{
		using (var fe = new FrontEnd())
		{
			fe.Boot();
			fe.NewsAfterFirstSettingsSave();
			fe.Click(fe.Server.NewsText).Run("frames 2");
			Assert.Contains("Box \"Open Link in Browser?\"", fe.Screen);
			fe.Click("Yes").Run("frames 2");
			Assert.Equal(new[] { "http://127.0.0.1/from-server" }, Application.OpenedURLs);
			Assert.DoesNotContain("Open Link in Browser?", fe.Screen);

			fe.Run("key Escape", "frames 2");
			Assert.Contains("Box \"Quit Rhythm Racer?\"", fe.Screen);
			fe.Run("click 240 106", "frames 2");	// No and Yes overlap here: only No, drawn first, fires
			Assert.DoesNotContain("Quit Rhythm Racer?", fe.Screen);
			Assert.False(Application.QuitRequested);
			fe.Run("key Escape", "frames 2").Click("Yes");
			Assert.True(Application.QuitRequested);
			Assert.True(fe.Host.Finished);
		}
	}

	[Fact]
	public void back_from_a_level_shows_the_rectangle_ad_then_SKIP_shows_banner_and_menu()
	{
		using (var fe = new FrontEnd())
		{
			fe.Boot().Run("pref \"Returning From Level\" 1", "wait 2");
			Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith("MobclixPluginActivity.ShowRectangleAd()"));
			Assert.Contains("Button \"SKIP\"", fe.Screen);
			Assert.DoesNotContain("Start Game", fe.Screen);
			Assert.False(PlayerPrefs.HasKey("Returning From Level"));

			fe.Click("SKIP").Run("wait 2");
			// Calls are cut to their method names. IndexOf gives each name's first position, so
			// the asserts check that show rectangle, hide rectangle and show banner ran in that
			// order.
			var calls = AndroidJavaObject.Calls.Select(c => c.Substring(c.LastIndexOf('.') + 1)).ToList();
			Assert.True(calls.IndexOf("HideRectangleAd()") > calls.IndexOf("ShowRectangleAd()"));
			Assert.True(calls.IndexOf("ShowBannerAd()") > calls.IndexOf("HideRectangleAd()"));
			Assert.Contains("Button \"Start Game\"", fe.Screen);
			Assert.DoesNotContain("SKIP", fe.Screen);
		}
	}

	/// <summary>
	/// Before Initialize is clicked, the dashboard button sends nothing. Afterwards init,
	/// dashboard, score and achievement reach the facade in click order, and the init button's
	/// label changes.
	/// </summary>
	[Fact]
	public void OpenFeint_screen_initialises_then_dashboard_score_and_achievement_reach_the_service()
	{
		using (var fe = new FrontEnd())
		{
			fe.Boot(Scenes.OpenFeintTest).Run("frames 2").Click("Open OpenFeint Dashboard");
			Assert.Empty(OpenFeintFacade.Calls);	// disabled until initialised
			fe.Click("Initialize OpenFeint").Click("Open OpenFeint Dashboard")
				.Click("Submit score (42) to YOUR_SCOREBOARD_ID").Click("Submit achievement (1337) to OpenFeint");
			Assert.Equal(new[] { "Init Rhythm Racer X YOUR_PRODUCT_KEY YOUR_GAME_ID", "OpenDashboard",
				"SubmitScore YOUR_SCOREBOARD_ID 42", "SubmitAchievement 1337" }, OpenFeintFacade.Calls);
			Assert.Contains("Button \"OpenFeint Initialized\"", fe.Screen);
		}
	}

	[Fact]
	public void Mobclix_test_screen_and_plugin_calls_reach_the_ad_service()
	{
		using (var fe = new FrontEnd())
		{
			// Clicking the empty TextField focuses it so that "type 45" fills it, and Set refresh
			// time then passes 45 on. Only calls on the test activity's adView are compared.
			fe.Boot(Scenes.MobclixTest).Run("frames 2").Click("Get Ad").Click("", "TextField").Run("type 45", "frames 1")
				.Click("Set refresh time").Click("Pause").Click("Resume");
			const string view = "AndroidJava Call com.unity3d.MobclixTest.MobclixTestActivity.adView.";
			Assert.Equal(new[] { "getAd()", "setRefreshTime(45)", "pause()", "resume()" },
				AndroidJavaObject.Calls.Where(c => c.StartsWith(view)).Select(c => c.Substring(view.Length)));

			AndroidJavaObject.Calls.Clear();
			var plugin = new MobclixPlugin();
			plugin.ShowBannerAd();
			plugin.HideBannerAd();
			plugin.ShowRectangleAd();
			plugin.HideRectangleAd();
			const string cls = "AndroidJava CallStatic com.unity3d.MobclixPlugin.MobclixPluginActivity.";
			Assert.Equal(new[] { "ShowBannerAd()", "HideBannerAd()", "ShowRectangleAd()", "HideRectangleAd()" },
				AndroidJavaObject.Calls.Where(c => c.StartsWith(cls)).Select(c => c.Substring(cls.Length)));
		}
	}
}

/// <summary>The news download and its reply rules, through the first settings save (toggle2) against the server stand-in.</summary>
public class NewsReplyTests
{
	/// <summary>
	/// A text|link reply splits into the shown news and its link, and both are cached in prefs. The
	/// single request's query carries gid, v, pf and l as 0, 100, 3 and 1.
	/// </summary>
	[Fact]
	public void text_bar_link_reply_GETs_with_gid_v_pf_l_shows_the_text_and_caches_text_and_link()
	{
		using (var fe = new FrontEnd("Hello racers|http://127.0.0.1/promo"))
		{
			Assert.Equal("Hello racers", fe.Boot().NewsAfterFirstSettingsSave());
			lock (fe.Server.NewsRequests)
				Assert.Equal(new[] { "?gid=0&v=100&pf=3&l=1" }, fe.Server.NewsRequests);
			Assert.Equal("Hello racers", PlayerPrefs.GetString("News"));
			Assert.Equal("http://127.0.0.1/promo", PlayerPrefs.GetString("NewsLink"));
		}
	}

	[Fact]
	public void Error_reply_shows_its_message_uncached()
	{
		// A reply starting with Error shows the part after the bar and leaves News uncached.
		using (var fe = new FrontEnd("Error|Servers are down for maintenance"))
		{
			Assert.Equal("Servers are down for maintenance", fe.Boot().NewsAfterFirstSettingsSave());
			Assert.False(PlayerPrefs.HasKey("News"));
		}
	}

	[Fact]
	public void Html_reply_shows_download_failed()
	{
		// An HTML body is taken as a failure; the double backslash matches the backslash-n drawn
		// as text.
		using (var fe = new FrontEnd("<html><body>500 Internal Server Error</body></html>"))
			Assert.Equal("Downloading News Failed\\nPlease try again later!", fe.Boot().NewsAfterFirstSettingsSave());
	}

	[Fact]
	public void Stopped_server_shows_offline()
	{
		using (var fe = new FrontEnd(serverDown: true))
			Assert.Equal("No News, you're offline...\\n\\n\\n", fe.Boot().NewsAfterFirstSettingsSave());
	}

	/// <summary>
	/// Cached News and NewsLink prefs plus 21 s of waiting make the save use the cache with no
	/// request at all. Clicking the news then opens the cached link.
	/// </summary>
	[Fact]
	public void After_20_seconds_the_cached_news_and_link_are_used_without_a_request()
	{
		using (var fe = new FrontEnd())
		{
			fe.Boot().Run("pref News Cached news", "pref NewsLink http://127.0.0.1/cached", "wait 21");
			Assert.Equal("Cached news", fe.NewsAfterFirstSettingsSave());
			lock (fe.Server.NewsRequests)
				Assert.Empty(fe.Server.NewsRequests);
			fe.Click("Cached news").Run("frames 2").Click("Yes");
			Assert.Equal(new[] { "http://127.0.0.1/cached" }, Application.OpenedURLs);
		}
	}
}
