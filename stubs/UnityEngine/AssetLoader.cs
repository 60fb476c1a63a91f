// Stand-in for the Unity engine: turns an asset file (Resources folder or asset-bundle entry) into the engine object its extension names.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	// Where an asset was loaded from: a bundle (its own names first) or the Resources folder.
	internal sealed class AssetSource
	{
		public readonly AssetBundle Bundle;
		public AssetSource(AssetBundle bundle) { Bundle = bundle; }
		public static readonly AssetSource Resources = new AssetSource(null);

		// {"asset": path} inside a prefab/material: same bundle's asset of that name first, then Resources.
		public Object Load(string path, Type type)
		{
			Object o = null;
			if (Bundle != null) o = Bundle.Load(Path.GetFileName(path), type) ?? Bundle.Load(Path.GetFileName(path));
			if (o == null) o = UnityEngine.Resources.Load(path, type) ?? UnityEngine.Resources.Load(path);
			return o;
		}
	}

	internal static class AssetLoader
	{
		// Extensions in the order they are preferred when several files share a name.
		static readonly string[] Known = { ".prefab", ".obj", ".mat", ".png", ".jpg", ".jpeg", ".tga", ".psd", ".txt", ".bytes", ".xml", ".json", ".csv",
			".wav", ".ogg", ".mp3", ".aif", ".aiff", ".ttf", ".otf", ".shader", ".guiskin" };

		public static int Rank(string ext) { int i = Array.IndexOf(Known, ext.ToLowerInvariant()); return i < 0 ? int.MaxValue : i; }
		public static bool IsKnown(string ext) => Rank(ext) != int.MaxValue;

		// Could a file with this extension give an object of this type? (null type: any)
		public static bool Fits(string ext, Type type)
		{
			if (type == null || type == typeof(Object)) return true;
			switch (ext.ToLowerInvariant())
			{
				case ".prefab": case ".obj": return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Mesh);
				case ".mat": return type.IsAssignableFrom(typeof(Material));
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": return type.IsAssignableFrom(typeof(Texture2D));
				case ".wav": case ".ogg": case ".mp3": case ".aif": case ".aiff": return type.IsAssignableFrom(typeof(AudioClip));
				case ".ttf": case ".otf": return type.IsAssignableFrom(typeof(Font));
				case ".shader": return type.IsAssignableFrom(typeof(Shader));
				case ".guiskin": return type.IsAssignableFrom(typeof(GUISkin));
				default: return type.IsAssignableFrom(typeof(TextAsset));
			}
		}

		// What a loaded object gives for a wanted type: itself, or a model's component / mesh / material.
		public static Object Adapt(Object o, Type type)
		{
			if (o == null || type == null || type.IsInstanceOfType(o)) return o;
			if (o is GameObject g)
			{
				if (type == typeof(Mesh)) { var mf = g.GetComponent(typeof(MeshFilter)) as MeshFilter; return mf != null ? mf.sharedMesh : null; }
				if (typeof(Material).IsAssignableFrom(type)) { var r = g.GetComponent(typeof(Renderer)) as Renderer; return r != null ? r.sharedMaterial : null; }
				if (typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
			}
			return null;
		}

		public static Object Load(string fileName, string ext, byte[] bytes, AssetSource src)
		{
			Object o;
			switch (ext.ToLowerInvariant())
			{
				case ".prefab": return PrefabLoader.LoadPrefab(fileName, bytes, src);
				case ".obj": return ObjLoader.Load(fileName, bytes);
				case ".mat": o = PrefabLoader.LoadMaterial(bytes, src); break;
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": o = Texture2D.FromBytes(bytes); break;
				case ".wav": case ".ogg": case ".mp3": case ".aif": case ".aiff": o = AudioClip.FromBytes(bytes); break;
				case ".ttf": case ".otf": o = new Font(); break;
				case ".shader": o = new Shader(); break;
				case ".guiskin": o = new GUISkin(); break;
				case ".txt": case ".bytes": case ".xml": case ".json": case ".csv": o = new TextAsset(bytes); break;
				default: return null;
			}
			o.name = fileName;
			return o;
		}
	}
}
