// Stand-in for the Unity engine (UnityEngine.AndroidJavaObject, AndroidJavaClass): no Java here, each call is recorded and logged; written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public static List<string> Calls { get; } = new List<string>();
		internal readonly string javaName;

		/// <summary>
		/// No Java object is made here, only a recorded line, unlike Unity, which constructs the
		/// object through JNI.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) : this(className, "new", args) { }
		internal AndroidJavaObject(string javaName, string how, object[] args)
		{
			this.javaName = javaName;
			if (how != null) Record(how, javaName, args);
		}
		internal static void Record(string kind, string name, object[] args)
		{
			string line = "AndroidJava " + kind + " " + name + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a == null ? "null" : a.ToString())) + ")";
			Calls.Add(line);
			Debug.Log(line);
		}

		public void Call(string methodName, params object[] args) { Record("Call", javaName + "." + methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { Record("Call", javaName + "." + methodName, args); return Default<ReturnType>(javaName + "." + methodName + "()"); }
		public void CallStatic(string methodName, params object[] args) { Record("CallStatic", javaName + "." + methodName, args); }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { Record("CallStatic", javaName + "." + methodName, args); return Default<ReturnType>(javaName + "." + methodName + "()"); }
		public FieldType GetStatic<FieldType>(string fieldName) { Record("GetStatic", javaName + "." + fieldName, null); return Default<FieldType>(javaName + "." + fieldName); }
		public FieldType Get<FieldType>(string fieldName) { Record("Get", javaName + "." + fieldName, null); return Default<FieldType>(javaName + "." + fieldName); }

		/// <summary>
		/// Return values are made up: a fresh wrapper for AndroidJavaObject types, an empty string
		/// for string, otherwise default, where Unity returns the Java result.
		/// </summary>
		static T Default<T>(string name)
		{
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(name, null, null);
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}

		public void Dispose() { Record("Dispose", javaName, null); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, "class", null) { }
	}
}
