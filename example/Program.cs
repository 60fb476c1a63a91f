// The host program: plays the Unity player's part for the game's scripts (options, scenes, frames, typed input).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Drives the game's scripts from text commands. The option fields must be set before Boot, which
/// prepares the engine once; after that, each Run line either changes input state or steps frames
/// through Player.
/// </summary>
public class Host
{
	public string Platform = "editor";	// editor | iphone | android
	public string Generation;			// iPhoneGeneration name, or null for the engine's default
	public string Scene = "0";			// start scene: build index or name
	public string PrefsFile = "example.prefs";
	public string Server;				// news/telemetry server base URL, or null for the code's defaults
	public string DataPath;				// Application.dataPath, or null to find the repo's Assets folder

	/// <summary>
	/// Echoed commands, errors and screen dumps all go to Out, so a caller can capture a session by
	/// replacing it before calling Run.
	/// </summary>
	public TextWriter Out = Console.Out;
	public bool Finished;				// set by `quit` (or when the game asked the application to quit)

	/// <summary>
	/// Invariant culture makes "0.5" parse the same whatever the machine's locale.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	// Applies the options, registers the scenes and loads the start scene.
	public void Boot()
	{
		Player.Reset();
		// Player.Reset runs first so the options below apply to a fresh engine state; the platform
		// name is matched case-insensitively.
		switch (Platform.ToLowerInvariant())
		{
			case "editor": Application.SetPlatform(RuntimePlatform.OSXEditor); break;
			case "iphone": Application.SetPlatform(RuntimePlatform.IPhonePlayer); break;
			case "android": Application.SetPlatform(RuntimePlatform.Android); break;
			default: throw new ArgumentException("unknown platform: " + Platform + " (editor, iphone, android)");
		}
		if (!string.IsNullOrEmpty(Generation))
			iPhoneSettings.generation = (iPhoneGeneration)Enum.Parse(typeof(iPhoneGeneration), Generation, true);
		// GetFullPath turns a relative path into an absolute one, resolved against the current
		// directory.
		Application.SetDataPath(Path.GetFullPath(DataPath ?? FindAssets()));
		if (!string.IsNullOrEmpty(PrefsFile))
			PlayerPrefs.FilePath = Path.GetFullPath(PrefsFile);
		// Scenes must be registered before LoadFirstScene, because the start scene is built
		// through that registry.
		Scenes.Register(Server);
		Player.LoadFirstScene(SceneIndex(Scene));
	}

	// The repo's Assets folder: UNITY_DATA_PATH, else the nearest folder up from here (or from the
	// program) holding Game.csproj and Assets/.
	static string FindAssets()
	{
		string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
		if (!string.IsNullOrEmpty(env))
			return env;
		// The current directory is tried before the program's folder, each walked up parent by
		// parent to the root, where Parent is null.
		foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "Game.csproj")) && Directory.Exists(Path.Combine(d.FullName, "Assets")))
					return Path.Combine(d.FullName, "Assets");
			}
		}
		// When nothing matches, ./Assets is used even if it does not exist.
		return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
	}

	static int SceneIndex(string s)
	{
		int index;
		// A number is used as the build index as given; a name is looked up in Scenes.Names, so
		// "Blank" gives 1.
		if (int.TryParse(s, NumberStyles.Integer, Inv, out index))
			return index;
		index = Scenes.IndexOf(s);
		if (index < 0)
			throw new ArgumentException("unknown scene: " + s);
		return index;
	}

	// Splits a command line into words; "double quotes" keep spaces (for object names and keys).
	// ends[i] is where word i ends in the line, so the raw text after it can be taken as typed.
	static List<string> Words(string line, List<int> ends = null)
	{
		List<string> words = new List<string>();
		int i = 0;
		while (i < line.Length)
		{
			if (char.IsWhiteSpace(line[i])) { i++; continue; }
			int end;
			// A quoted word ends one past its closing quote, so "Main Menu Music(Clone)" stays one
			// word; an unclosed quote runs to the end of the line.
			if (line[i] == '"')
			{
				end = line.IndexOf('"', i + 1);
				if (end < 0) end = line.Length;
				words.Add(line.Substring(i + 1, end - i - 1));
				end = Math.Min(end + 1, line.Length);
			}
			else
			{
				end = i;
				while (end < line.Length && !char.IsWhiteSpace(line[end])) end++;
				words.Add(line.Substring(i, end - i));
			}
			if (ends != null) ends.Add(end);
			i = end;
		}
		return words;
	}

	// The text after the first `skip` words, as typed (a single quoted word loses its quotes).
	static string Rest(string line, int skip)
	{
		List<int> ends = new List<int>();
		List<string> words = Words(line, ends);
		if (words.Count <= skip)
			return "";
		// With exactly one word left, that word is returned without its quotes.
		if (words.Count == skip + 1)
			return words[skip];
		// ends[skip - 1] is where the last skipped word ends. For `pref name Hello  world` with
		// skip 2, the result is "Hello  world" with its double space kept.
		return line.Substring(ends[skip - 1]).Trim();
	}

	static float F(string s)
	{
		return float.Parse(s, NumberStyles.Float, Inv);
	}

	static Vector3 Pos(List<string> w)
	{
		// Only x and y are read. A missing coordinate throws ArgumentOutOfRangeException, which
		// Run prints as an error.
		return new Vector3(F(w[1]), F(w[2]), 0f);
	}

	// Runs one command line.
	public void Run(string line)
	{
		// Once Finished is set, later lines are ignored; blank lines and # comments are skipped
		// without being echoed.
		if (Finished || line == null)
			return;
		string trimmed = line.Trim();
		if (trimmed.Length == 0 || trimmed.StartsWith("#"))
			return;
		Out.WriteLine("> " + trimmed);
		List<string> w = Words(trimmed);
		// w cannot be empty because trimmed is not blank. Command names ignore case, while their
		// arguments keep theirs.
		string cmd = w[0].ToLowerInvariant();
		try
		{
			Execute(cmd, w, trimmed);
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is ArgumentOutOfRangeException)
		{
			Out.WriteLine("error: " + e.Message);
		}
		// Checked after every command, so a quit request made by the scripts during any frame gets
		// the same shutdown as `quit`.
		if (!Finished && Application.QuitRequested)
		{
			Out.WriteLine("The game asked the application to quit.");
			Quit();
		}
	}

	void Execute(string cmd, List<string> w, string line)
	{
		switch (cmd)
		{
			case "frames":
				Player.Frames(int.Parse(w[1], Inv));
				break;
			case "wait":
				Player.RunSeconds(F(w[1]));
				break;
			// One frame is stepped with the button held and the next with it released at the same
			// point, so SwipeControl sees no movement beyond dragThreshold and counts a click.
			case "click":
				Input.SetMousePosition(Pos(w));
				Input.SetMouseButton(0, true);
				Player.Frame();
				Input.SetMouseButton(0, false);
				Player.Frame();
				break;
			case "press":
			// press and drag do the same thing: set the position, hold the button and step one
			// frame. A drag is a series of these ended by release.
			case "drag":
				Input.SetMousePosition(Pos(w));
				Input.SetMouseButton(0, true);
				Player.Frame();
				break;
			case "release":
				Input.SetMousePosition(Pos(w));
				Input.SetMouseButton(0, false);
				Player.Frame();
				break;
			case "mouse":
				// Moves the pointer without stepping a frame; the next frames or wait picks it up.
				Input.SetMousePosition(Pos(w));
				break;
			case "key":
				// No frame is stepped here; the key is seen by whatever frames follow.
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
				break;
			case "type":
				Input.SetInputString(Rest(line, 1));
				break;
			case "touch":
			{
				List<Vector2> touches = new List<Vector2>();
				// Coordinates are read in pairs and an odd trailing number is ignored, so "touch
				// 10 20 30" makes one touch.
				for (int i = 1; i + 1 < w.Count; i += 2)
					touches.Add(new Vector2(F(w[i]), F(w[i + 1])));
				Input.SetTouches(touches.ToArray());
				break;
			}
			case "untouch":
				Input.SetTouches();
				break;
			case "tilt":
				Input.SetAcceleration(new Vector3(F(w[1]), F(w[2]), F(w[3])));
				break;
			case "send":
			{
				GameObject target = GameObject.Find(w[1]);
				if (target == null)
				{
					Out.WriteLine("send: no object named " + w[1]);
					break;
				}
				// A fourth word is passed as the single string argument, and any further words are
				// dropped.
				if (w.Count > 3)
					target.SendMessage(w[2], w[3]);
				else
					target.SendMessage(w[2]);
				break;
			}
			case "pause":
				Player.SendApplicationPause(true);
				break;
			case "resume":
				Player.SendApplicationPause(false);
				break;
			case "load":
			{
				int index;
				// A number loads by build index; anything else is taken as a name from the rest of
				// the line, so spaces need no quotes.
				if (int.TryParse(w[1], NumberStyles.Integer, Inv, out index))
					Application.LoadLevel(index);
				else
					Application.LoadLevel(Rest(line, 1));
				break;
			}
			case "pref":
				// The value is the raw rest of the line, always stored as a string.
				PlayerPrefs.SetString(w[1], Rest(line, 2));
				break;
			case "screen":
				Out.Write(Player.ScreenText());
				if (!Player.ScreenText().EndsWith("\n"))
					Out.WriteLine();
				break;
			case "prefs":
				PrintPrefs();
				break;
			case "quit":
				Quit();
				break;
			default:
				Out.WriteLine("unknown command: " + cmd);
				break;
		}
	}

	void PrintPrefs()
	{
		foreach (string entry in PlayerPrefs.Dump())
			Out.WriteLine(entry);
	}

	void Quit()
	{
		// The quit message goes out before Save, so prefs the scripts write while quitting are
		// saved too.
		Player.SendApplicationQuit();
		PlayerPrefs.Save();
		Finished = true;
	}
}

public static class Program
{
	const string Usage =
		"usage: Example [--platform editor|iphone|android] [--generation NAME] [--scene N|NAME]\n" +
		"               [--prefs FILE] [--server URL] [--data DIR] [--script FILE]\n" +
		"Commands (one a line, from --script FILE or standard input):\n" +
		"  frames N | wait SECONDS | click X Y | press X Y | drag X Y | release X Y | mouse X Y\n" +
		"  key NAME | type TEXT | touch X Y [X Y...] | untouch | tilt X Y Z\n" +
		"  send OBJECT METHOD [ARG] | pause | resume | load LEVEL | pref KEY VALUE\n" +
		"  screen | prefs | quit | # comment\n" +
		"Coordinates are screen pixels from the bottom-left; quote names with spaces: send \"Main Menu Music(Clone)\" ...";

	/// <summary>
	/// Returns 0 after a normal run and 2 for option, script-file or boot errors.
	/// </summary>
	public static int Main(string[] args)
	{
		Host host = new Host();
		string script = null;
		for (int i = 0; i < args.Length; i++)
		{
			string a = args[i];
			// v is the next argument or null; each value option consumes it with i++.
			string v = i + 1 < args.Length ? args[i + 1] : null;
			switch (a)
			{
				case "--platform": host.Platform = v; i++; break;
				case "--generation": host.Generation = v; i++; break;
				case "--scene": host.Scene = v; i++; break;
				case "--prefs": host.PrefsFile = v; i++; break;
				case "--server": host.Server = v; i++; break;
				case "--data": host.DataPath = v; i++; break;
				case "--script": script = v; i++; break;
				case "-h":
				case "--help":
					Console.WriteLine(Usage);
					return 0;
				default:
					Console.Error.WriteLine("unknown option: " + a);
					Console.Error.WriteLine(Usage);
					return 2;
			}
			// Runs after the switch, so a value option that ends the argument list is reported;
			// help and unknown options have already returned.
			if (v == null && a.StartsWith("--"))
			{
				Console.Error.WriteLine("missing value for " + a);
				return 2;
			}
		}

		if (script != null && !File.Exists(script))
		{
			Console.Error.WriteLine("no such script: " + script);
			return 2;
		}
		try
		{
			host.Boot();
		}
		catch (ArgumentException e)
		{
			Console.Error.WriteLine(e.Message);
			return 2;
		}

		TextReader input = script != null ? new StreamReader(script) : Console.In;
		string line;
		while (!host.Finished && (line = input.ReadLine()) != null)
			host.Run(line);
		// At end of input without `quit`, prefs are still saved, but the scripts get no quit
		// message.
		if (!host.Finished)
			PlayerPrefs.Save();
		return 0;
	}
}
