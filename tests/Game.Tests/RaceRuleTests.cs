// Rules under the race jobs: the midi chart's parsing and lane remaps, scoring, the HUD multiplier, the stats screen's
// high scores, reports and percentages, and the per-device ids. Races run through the example's scene (see Race).
using System.Linq;
using UnityEngine;
using Xunit;

public class MidiChartRuleTests
{
	/// <summary>
	/// Every chart these tests write into a bundle starts with these two lines, followed by one
	/// "T&lt;time&gt; n&lt;key&gt;" event per line.
	/// </summary>
	const string Header = "chart\n# T<time> n<key>\n";

	[Fact]
	public void Easy_moves_the_outer_lanes_0_and_4_to_1_and_3()
	{
		Race.Boot(difficulty: "Easy");
		Race.RunTo(16.6f);	// T7.5 n0 and T8 n4 spawned, not yet met
		// The lane is read from the clone's name. After Easy moves lanes 0 and 4 to 1 and 3, no
		// Red or Purple sphere exists, and there is one Yellow and one Blue.
		Assert.Equal(0, Race.Count("Red(Clone)"));
		Assert.Equal(0, Race.Count("Purple(Clone)"));
		Assert.Equal(1, Race.Count("Yellow(Clone)"));
		Assert.Equal(1, Race.Count("Blue(Clone)"));
	}

	[Fact]
	public void Hard_plays_the_hard_chart()
	{
		Race.Boot(difficulty: "Hard");
		Race.RunTo(15.4f);	// music time 7.1: T1..T6.5 every 0.25 s spawned (Medium: every 0.5 s, 12)
		// From T1 to T6.5 in steps of 0.25 s there are (6.5 - 1) / 0.25 + 1 = 23 spawns.
		Assert.Equal(23, HUDScreenController.TotalNumBalls);

		string ship = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.dataPath, "_Tracks", "Track2", "Ship.prefab"));
		Race.Boot("iphone", difficulty: "Hard");	// a ship that leaves midiDataHard unset: the bundle's hard chart
		// The Replace pattern must match the prefab text exactly, including its trailing comma and
		// space, or the bundle carries the ship unchanged.
		Race.StartOnDevice(Race.Bundle("Ship.prefab", ship.Replace("\"midiDataHard\": {\"asset\": \"midiDataHard\"}, ", "")));
		Race.RunTo(15.4f);
		Assert.Equal(23, HUDScreenController.TotalNumBalls);
		Race.NoExceptions();
	}

	[Fact]
	public void Keys_5_and_6_are_dropped_from_the_chart()
	{
		// Only T2 n2 gives a sphere. T0 is the first event and is skipped (see the musicBPM test),
		// and keys 5 and 6 are dropped. So one sphere is spawned and scored.
		string bundle = Race.Bundle("midiData.txt", Header + "T0 n2\nT1 n5\nT1.5 n6\nT2 n2\nT4 n13\n");
		Race.Boot("iphone");
		Race.StartOnDevice(bundle);
		Race.RunUntil(() => TrackRacer.finishedLevel);
		Assert.Equal(1, HUDScreenController.TotalNumBalls);
		Assert.Equal(1, HUDScreenController.ScoredNumBalls);
		Race.NoExceptions();
	}

	[Fact]
	public void Event_times_count_from_the_first_event_and_scale_by_musicBPM()
	{
		string ship = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.dataPath, "_Tracks", "Track2", "Ship.prefab"));
		Assert.Contains("\"musicBPM\": 120", ship);
		string bundle = Race.Bundle("Ship.prefab", ship.Replace("\"musicBPM\": 120", "\"musicBPM\": 240"),
			"midiData.txt", Header + "T3 n2\nT5 n2\nT7 n2\nT9 n2\nT11 n13\n");	// -> 0 (skipped), 1, 2, 3, 4 s
		Race.Boot("iphone");
		Race.StartOnDevice(bundle);
		// Times are (T - 3) x 120 / 240, so T5 gives 1 s and T9 gives 3 s. At music time 1.2 one
		// event has spawned, and at 3.2 three have. At 120 BPM the gaps would be 2 s, so only one
		// would be spawned by 3.2.
		Race.RunTo(8.3f + 1.2f);	// spawned at their music time
		Assert.Equal(1, HUDScreenController.TotalNumBalls);
		Race.RunTo(8.3f + 3.2f);
		Assert.Equal(3, HUDScreenController.TotalNumBalls);
		Race.NoExceptions();
	}
}

public class ScoringRuleTests
{
	// Up to the first miss: 12 centre hits (Hard: 23). Per hit: base x (streak / 10 + 1), plus the running streak before it.
	[Fact]
	public void Hits_score_by_difficulty_times_multiplier()
	{
		Race.Boot(difficulty: "Easy");
		Race.RunTo(17.1f);
		// 9 hits at x1 and 3 at x2 make 25 x 15 = 375. The running streaks 0 + 1 + ... + 11 add
		// 66, giving 441.
		Assert.Equal(25 * (9 + 3 * 2) + 66, HUDScreenController.Score);

		Race.Boot(difficulty: "Hard");
		Race.RunTo(17.1f);
		Assert.Equal(23, HUDScreenController.Streak);
		// The multiplier uses the streak counted with the hit: streaks 1 to 9 score x1, 10 to 19
		// score x2, and 20 to 23 score x3, so 9, 10 and 4 hits. The bonus sums the streaks before
		// each hit, 0 + ... + 22 = 253.
		Assert.Equal(500 * (9 + 10 * 2 + 4 * 3) + 253, HUDScreenController.Score);
	}

	[Fact]
	public void HUD_multiplier_is_one_more_than_the_streak_in_tens_and_the_highest_is_kept()
	{
		Race.Boot();
		Race.RunTo(3f);
		foreach (var step in new[] { (10, "x2"), (23, "x3"), (9, "x1") })
		{
			HUDScreenController.Streak = step.Item1;
			Race.Frames(2);
			Assert.Equal(step.Item2, Race.TextAt("128,293.5"));
		}
		// The last step leaves 9 / 10 + 1 = 1, while the highest multiplier stays at 3 from the
		// streak of 23.
		Assert.Equal(1, HUDScreenController.Multiplier);
		Assert.Equal(3, HUDScreenController.HighestMultiplier);
	}
}

public class StatsRuleTests
{
	/// <summary>
	/// Sets the statics the stats screen reads, then builds and releases it. The tests below rely
	/// on that alone to save the high score and report the ids.
	/// </summary>
	static void Stats(string difficulty, int score, int balls, int totalBalls)
	{
		PlayerPrefs.SetString("Level Difficulty", difficulty);
		HUDScreenController.Score = score;
		HUDScreenController.ScoredNumBalls = balls;
		HUDScreenController.TotalNumBalls = totalBalls;
		// Rings are zeroed so that totals from an earlier race do not carry into the percentages.
		HUDScreenController.ScoredNumRings = HUDScreenController.TotalNumRings = 0;
		new StatsScreenController().Release();
	}

	[Fact]
	public void High_score_is_kept_per_track_and_difficulty_and_replaced_only_when_beaten()
	{
		Race.Boot("iphone");	// a quiet scene: a device waits for StartGame
		PlayerPrefs.SetString("TrackID", "3");
		PlayerPrefs.SetInt("HighScoreTrack3-Hard", 500);
		PlayerPrefs.SetInt("HighScoreTrack3-Medium", 100);
		Stats("Hard", 400, 0, 0);
		Assert.Equal(500, PlayerPrefs.GetInt("HighScoreTrack3-Hard"));
		Stats("Hard", 900, 0, 0);
		Assert.Equal(900, PlayerPrefs.GetInt("HighScoreTrack3-Hard"));
		Assert.Equal(100, PlayerPrefs.GetInt("HighScoreTrack3-Medium"));
		Assert.False(PlayerPrefs.HasKey("HighScoreTrack2-Hard"));
		Assert.False(PlayerPrefs.HasKey("HighScoreTrack3-"));
	}

	[Fact]
	public void Leaderboard_and_achievement_are_reported_unless_Easy_and_the_achievement_needs_every_sphere()
	{
		Race.Boot("iphone");
		PlayerPrefs.SetString("Leaderboard ID", "L1");
		PlayerPrefs.SetString("Achievement ID", "A1");
		// On Easy neither id is logged. On Hard with 5 of 5 spheres both are logged, while the job
		// test's 39 of 45 logs only the leaderboard.
		Stats("Easy", 100, 5, 5);
		Assert.DoesNotContain(Debug.Lines, l => l.StartsWith("Leaderboard id") || l.StartsWith("Achievement id"));
		Stats("Hard", 100, 5, 5);
		Assert.Contains("Leaderboard id set to L1", Debug.Lines);
		Assert.Contains("Achievement id set to A1", Debug.Lines);
	}

	[Fact]
	public void Percentages_with_no_spheres_or_rings_stay_at_0_without_dividing_by_0()
	{
		Race.Boot("iphone");
		HUDScreenController.Score = 0;
		HUDScreenController.TotalNumBalls = HUDScreenController.TotalNumRings = 0;
		// Counts over a zero total (.NET saturates NaN to 0, so only x/0 = infinity would show a division).
		HUDScreenController.ScoredNumBalls = HUDScreenController.ScoredNumRings = 1;
		HUDScreenController.HighestMultiplier = HUDScreenController.LongestStreak = 0;
		var nav = new ALNavigationController(null, new StatsScreenController());
		// Each frame also updates the controller. 100 frames let the count-up finish, since the
		// job test reaches its final values after 95.
		for (int i = 0; i < 100; i++) { Race.Frames(1); nav.Update(); }
		Assert.Equal("0", Race.TextAt("276,250"));
		Assert.Equal("0%", Race.TextAt("276,216"));
		Assert.Equal("0%", Race.TextAt("276,182"));
		Assert.DoesNotContain("NaN", Player.ScreenText());
		Race.NoExceptions();
	}
}

public class LeaderboardIdRuleTests
{
	[Fact]
	public void Ids_without_a_comma_serve_every_device_and_A_comma_B_gives_A_off_the_iPad()
	{
		Race.Boot("iphone", "iPad1Gen");
		Race.StartOnDevice(Race.Bundle("leaderboard_id.txt", "777", "achievement_id.txt", "888"));
		Assert.Equal("777", PlayerPrefs.GetString("Leaderboard ID"));
		Assert.Equal("888", PlayerPrefs.GetString("Achievement ID"));

		Race.Boot("iphone", "iPhone4");
		// Off the iPad the part before the comma is kept, so "11,22" gives 11 and "33,44" gives
		// 33.
		Race.StartOnDevice(Race.Bundle("leaderboard_id.txt", "11,22", "achievement_id.txt", "33,44"));
		Assert.Equal("11", PlayerPrefs.GetString("Leaderboard ID"));
		Assert.Equal("33", PlayerPrefs.GetString("Achievement ID"));
	}
}
