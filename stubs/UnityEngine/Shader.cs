// Stand-in for the Unity engine (UnityEngine.Shader): a named shader; nothing is compiled; written from the game's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();
		public Shader() { }
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (!_found.TryGetValue(name, out var s) || s == null) _found[name] = s = new Shader { name = name };
			return s;
		}
	}
}
