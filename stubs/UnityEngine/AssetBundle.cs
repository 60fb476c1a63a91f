// Stand-in for the Unity engine (UnityEngine.AssetBundle): a zip of asset files; entries are found by file name without extension, in any folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly List<(string name, string ext, string full, byte[] data)> _entries = new List<(string, string, string, byte[])>();
		readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
		readonly HashSet<string> _loading = new HashSet<string>();
		bool _unloaded;

		AssetBundle() { }

		/// <summary>
		/// Reads a zip rather than a Unity bundle file: folders and entries with extensions
		/// AssetLoader does not know are skipped, and names lose their extension.
		/// </summary>
		internal static AssetBundle FromBytes(byte[] bytes, string name)
		{
			var b = new AssetBundle { name = name ?? "" };
			using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
				foreach (var e in zip.Entries)
				{
					if (e.FullName.EndsWith("/") || e.Name.Length == 0) continue;
					string ext = Path.GetExtension(e.Name);
					if (!AssetLoader.IsKnown(ext)) continue;
					using var s = e.Open(); var ms = new MemoryStream(); s.CopyTo(ms);
					b._entries.Add((Path.GetFileNameWithoutExtension(e.Name), ext, e.FullName, ms.ToArray()));
				}
			return b;
		}

		public bool Contains(string name) => !_unloaded && _entries.Any(e => e.name == name);

		public Object Load(string name) => Load(name, null);
		public Object Load(string name, Type type)
		{
			if (_unloaded || name == null) return null;
			foreach (var e in _entries.Where(e => e.name == name && AssetLoader.Fits(e.ext, type)).OrderBy(e => AssetLoader.Rank(e.ext)))
			{
				var o = AssetLoader.Adapt(Get(e), type);
				if (o != null) return o;
			}
			return null;
		}

		Object Get((string name, string ext, string full, byte[] data) e)
		{
			if (_loaded.TryGetValue(e.full, out var o) && o != null) return o;
			if (!_loading.Add(e.full)) return null;
			try { o = AssetLoader.Load(e.name, e.ext, e.data, new AssetSource(this)); }
			finally { _loading.Remove(e.full); }
			_loaded[e.full] = o;
			return o;
		}

		public Object[] LoadAll() => LoadAll(null);
		public Object[] LoadAll(Type type)
		{
			if (_unloaded) return new Object[0];
			var all = new List<Object>();
			foreach (var e in _entries.Where(e => AssetLoader.Fits(e.ext, type)))
			{
				var o = AssetLoader.Adapt(Get(e), type);
				if (o != null) all.Add(o);
			}
			return all.ToArray();
		}

		/// <summary>
		/// The load runs at once, so the request is already done, unlike Unity's background load.
		/// </summary>
		public AssetBundleRequest LoadAsync(string name, Type type) => new AssetBundleRequest(Load(name, type));

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (var o in _loaded.Values) if (o != null) Destroy(o);
			_loaded.Clear(); _entries.Clear(); _unloaded = true;
		}
	}
}
