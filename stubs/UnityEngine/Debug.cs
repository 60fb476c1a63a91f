// Stand-in for the Unity engine (UnityEngine.Debug): log lines go to the console and to Debug.Lines; written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static List<string> Lines { get; } = new List<string>();
		public static bool isDebugBuild { get { return Application.isEditor; } }

		static void Write(string line)
		{
			lock (Lines) Lines.Add(line);
			Console.Out.WriteLine(line);
		}
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Write(Text(message)); }
		public static void Log(object message, Object context) { Write(Text(message)); }
		public static void LogWarning(object message) { Write("Warning: " + Text(message)); }
		public static void LogWarning(object message, Object context) { Write("Warning: " + Text(message)); }
		public static void LogError(object message) { Write("Error: " + Text(message)); }
		public static void LogError(object message, Object context) { Write("Error: " + Text(message)); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
