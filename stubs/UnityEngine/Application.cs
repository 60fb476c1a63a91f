// Stand-in for the Unity engine (UnityEngine.Application and its enums): platform, data path, level loading, OpenURL/Quit recorded; written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WiiPlayer = 6, WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown
	}

	public static class Application
	{
		static RuntimePlatform currentPlatform = RuntimePlatform.OSXEditor;
		static string data;

		public static RuntimePlatform platform { get { return currentPlatform; } }
		public static void SetPlatform(RuntimePlatform p) { currentPlatform = p; }
		public static bool isEditor { get { return currentPlatform == RuntimePlatform.OSXEditor || currentPlatform == RuntimePlatform.WindowsEditor; } }
		/// <summary>
		/// Always true here, where Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

		public static string dataPath { get { return data ?? (data = DefaultDataPath()); } }
		public static void SetDataPath(string path) { data = path; }
		/// <summary>
		/// Taken from UNITY_DATA_PATH, else the first folder up from the working directory that
		/// holds Assets/Resources, else ./Assets, where Unity reports the real data folder.
		/// </summary>
		static string DefaultDataPath()
		{
			string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
			if (!string.IsNullOrEmpty(env)) return env;
			for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Assets", "Resources"))) return Path.Combine(d.FullName, "Assets");
			return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
		}

		public static int loadedLevel { get { return Player.loadedLevel; } }
		public static string loadedLevelName { get { return Player.loadedLevelName; } }
		public static bool isLoadingLevel { get { return Player.IsLoadingLevel; } }
		public static void LoadLevel(int index) { Player.QueueLoad(index, false, null); }
		public static void LoadLevel(string name) { Player.QueueLoad(name, false, null); }
		public static void LoadLevelAdditive(int index) { Player.QueueLoad(index, true, null); }
		public static void LoadLevelAdditive(string name) { Player.QueueLoad(name, true, null); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { var op = new AsyncOperation(); if (!Player.QueueLoad(index, true, op)) op.done = true; return op; }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { var op = new AsyncOperation(); if (!Player.QueueLoad(name, true, op)) op.done = true; return op; }

		public static List<string> OpenedURLs { get; } = new List<string>();
		public static bool QuitRequested { get; private set; }
		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("Application.OpenURL: " + url); }
		public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }

		internal static void Reset() { OpenedURLs.Clear(); QuitRequested = false; }
	}

	public static class SystemInfo
	{
		public static bool supportsRenderTextures { get; set; } = true;
		static string os;
		/// <summary>
		/// A fixed string per platform unless set, where Unity reports the real system.
		/// </summary>
		public static string operatingSystem
		{
			get
			{
				if (os != null) return os;
				switch (Application.platform)
				{
					case RuntimePlatform.IPhonePlayer: return "iPhone OS 4.2";
					case RuntimePlatform.Android: return "Android OS 2.2";
					case RuntimePlatform.WindowsEditor: case RuntimePlatform.WindowsPlayer: return "Windows XP Service Pack 3";
					default: return "Mac OS X 10.6.8";
				}
			}
			set { os = value; }
		}
	}
}
