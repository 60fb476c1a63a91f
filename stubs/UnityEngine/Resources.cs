// Stand-in for the Unity engine (UnityEngine.Resources): loads <dataPath>/Resources/<path>.<ext> by extension, cached per file; null when missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		static readonly HashSet<string> _loading = new HashSet<string>();   // guards prefabs that refer to themselves

		public static Object Load(string path) => Load(path, null);
		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string rel = path.Replace('\\', '/').Trim('/');
			int slash = rel.LastIndexOf('/');
			// Only the Resources folder directly under dataPath is searched, whereas Unity merges
			// every folder named Resources anywhere in the project's assets.
			string dir = Path.Combine(Application.dataPath, "Resources", slash < 0 ? "" : rel.Substring(0, slash));
			string baseName = slash < 0 ? rel : rel.Substring(slash + 1);
			if (!Directory.Exists(dir)) return null;
			var files = Directory.GetFiles(dir).Where(f => AssetLoader.IsKnown(Path.GetExtension(f))).ToList();
			var hits = files.Where(f => Path.GetFileNameWithoutExtension(f) == baseName).ToList();
			if (hits.Count == 0) hits = files.Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase)).ToList();
			foreach (var f in hits.Where(f => AssetLoader.Fits(Path.GetExtension(f), type)).OrderBy(f => AssetLoader.Rank(Path.GetExtension(f))))
			{
				string key = Path.GetFullPath(f);
				if (!_cache.TryGetValue(key, out var o) || o == null)
				{
					if (!_loading.Add(key)) continue;
					try { o = AssetLoader.Load(Path.GetFileNameWithoutExtension(f), Path.GetExtension(f), File.ReadAllBytes(f), AssetSource.Resources); }
					finally { _loading.Remove(key); }
					_cache[key] = o;
				}
				o = AssetLoader.Adapt(o, type);
				if (o != null) return o;
			}
			return null;
		}

		internal static void ClearCache() => _cache.Clear();
	}
}
