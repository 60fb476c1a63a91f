// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): typed key/value store persisted to a file the host names; written from the game's callers.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, KeyValuePair<char, string>> prefs = new Dictionary<string, KeyValuePair<char, string>>();
		static string filePath;

		// Setting the path loads the file when it exists; every change is then written back to it.
		public static string FilePath
		{
			get { return filePath; }
			set
			{
				filePath = value;
				prefs.Clear();
				if (string.IsNullOrEmpty(value) || !File.Exists(value)) return;
				foreach (string line in File.ReadAllLines(value))
				{
					string[] p = line.Split('\t');
					if (p.Length == 3 && p[1].Length == 1) prefs[Unescape(p[0])] = new KeyValuePair<char, string>(p[1][0], Unescape(p[2]));
				}
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			var sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		public static void Save()
		{
			// With no file path set, prefs live only in memory and are lost when the process ends,
			// where Unity's Save always writes to the platform's storage.
			if (string.IsNullOrEmpty(filePath)) return;
			var sb = new StringBuilder();
			foreach (var kv in prefs) sb.Append(Escape(kv.Key)).Append('\t').Append(kv.Value.Key).Append('\t').Append(Escape(kv.Value.Value)).Append('\n');
			string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
			if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(filePath, sb.ToString());
		}

		/// <summary>
		/// Unlike Unity, which keeps changes in memory until Save is called or the application
		/// quits, every Set here writes the whole file at once through Save.
		/// </summary>
		static void Set(string key, char type, string value) { prefs[key] = new KeyValuePair<char, string>(type, value ?? ""); Save(); }
		static bool TryGet(string key, char type, out string value)
		{
			value = null;
			if (key == null || !prefs.TryGetValue(key, out var e) || e.Key != type) return false;
			value = e.Value;
			return true;
		}

		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return TryGet(key, 'i', out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return TryGet(key, 'f', out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float r) ? r : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return TryGet(key, 's', out string v) ? v : defaultValue; }
		public static bool HasKey(string key) { return key != null && prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (key != null && prefs.Remove(key)) Save(); }
		public static void DeleteAll() { prefs.Clear(); Save(); }

		// Host helper: every key with its type letter (i/f/s) and value, sorted by key.
		public static List<string> Dump()
		{
			var keys = new List<string>(prefs.Keys);
			keys.Sort(string.CompareOrdinal);
			return keys.ConvertAll(k => k + "\t" + prefs[k].Key + "\t" + prefs[k].Value);
		}
	}
}
