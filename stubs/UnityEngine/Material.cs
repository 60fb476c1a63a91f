// Stand-in for the Unity engine (UnityEngine.Material): shader, main texture and named colors/floats/textures; no rendering; written from the game's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		internal Object instanceOwner;   // the Renderer/Font this is the per-owner copy of

		internal Material() { name = ""; _colors["_Color"] = Color.white; }
		public Material(Shader shader) : this() { this.shader = shader; if (shader != null) name = shader.name; }
		public Material(Material source) : this()
		{
			if (source == null) return;
			name = source.name; shader = source.shader;
			foreach (var kv in source._colors) _colors[kv.Key] = kv.Value;
			foreach (var kv in source._floats) _floats[kv.Key] = kv.Value;
			foreach (var kv in source._textures) _textures[kv.Key] = kv.Value;
		}

		internal override Object CloneAsset() => new Material(this);

		public Shader shader { get; set; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
		public Color GetColor(string propertyName) => _colors.TryGetValue(propertyName, out var c) ? c : Color.clear;
		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
		public float GetFloat(string propertyName) => _floats.TryGetValue(propertyName, out var f) ? f : 0f;
		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) => _textures.TryGetValue(propertyName, out var t) ? t : null;
	}
}
