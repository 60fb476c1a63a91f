// Stand-in for the Unity engine's prefab/material assets: builds a GameObject hierarchy (or a Material) from the small JSON format in the contract.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	internal static class PrefabLoader
	{
		static readonly JsonDocumentOptions Opts = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

		static JsonDocument Parse(byte[] bytes, string what)
		{
			string s = Encoding.UTF8.GetString(bytes).Trim().TrimStart('\uFEFF');
			if (s.Length == 0) return null;
			try { return JsonDocument.Parse(s, Opts); }
			catch (JsonException e) { Debug.LogError("Bad JSON in " + what + ": " + e.Message); return null; }
		}

		// .mat: { "color": [r,g,b,a], "mainTexture": "path", "shader": "name" }, all optional; empty = white default.
		public static Material LoadMaterial(byte[] bytes, AssetSource src)
		{
			var m = new Material();
			using var doc = Parse(bytes, "material");
			if (doc == null || doc.RootElement.ValueKind != JsonValueKind.Object) return m;
			var ctx = new Ctx { Src = src };
			foreach (var p in doc.RootElement.EnumerateObject())
			{
				if (p.Name == "shader") m.shader = p.Value.ValueKind == JsonValueKind.String ? Shader.Find(p.Value.GetString()) : (Shader)ctx.Convert(p.Value, typeof(Shader));
				else if (p.Name == "color" || p.Name == "mainTexture") SetMember(m, p.Name, p.Value, ctx);
				else if (p.Value.ValueKind == JsonValueKind.Array) m.SetColor(p.Name, (Color)ctx.Convert(p.Value, typeof(Color)));
				else if (p.Value.ValueKind == JsonValueKind.Number) m.SetFloat(p.Name, p.Value.GetSingle());
				else if (p.Value.ValueKind == JsonValueKind.String || p.Value.ValueKind == JsonValueKind.Object) m.SetTexture(p.Name, (Texture)ctx.Convert(p.Value, typeof(Texture)));
			}
			return m;
		}

		sealed class Ctx
		{
			public AssetSource Src; public GameObject Root; public string What;

			public object Convert(JsonElement v, Type t)
			{
				var ci = CultureInfo.InvariantCulture;
				if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
				if (typeof(Object).IsAssignableFrom(t)) return ToObject(v, t);
				if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
				if (t == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
				if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
				if (t.IsPrimitive || t == typeof(decimal))
				{
					if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) return System.Convert.ChangeType(v.GetBoolean() ? 1 : 0, t);
					double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), ci) : v.GetDouble();
					return t == typeof(char) ? (object)(char)(int)d : System.Convert.ChangeType(d, t, ci);
				}
				if (t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Vector4) || t == typeof(Quaternion) || t == typeof(Color) || t == typeof(Rect))
				{
					var f = new List<float>(); foreach (var e in v.EnumerateArray()) f.Add(e.GetSingle());
					float F(int i, float def = 0f) => i < f.Count ? f[i] : def;
					if (t == typeof(Vector2)) return new Vector2(F(0), F(1));
					if (t == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
					if (t == typeof(Vector4)) return new Vector4(F(0), F(1), F(2), F(3));
					if (t == typeof(Quaternion)) return f.Count >= 4 ? new Quaternion(F(0), F(1), F(2), F(3)) : Quaternion.Euler(F(0), F(1), F(2));
					if (t == typeof(Color)) return new Color(F(0), F(1), F(2), F(3, 1f));
					return new Rect(F(0), F(1), F(2), F(3));
				}
				if (t.IsArray)
				{
					var et = t.GetElementType(); var items = new List<object>();
					foreach (var e in v.EnumerateArray()) items.Add(Convert(e, et));
					var a = Array.CreateInstance(et, items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
					return a;
				}
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					var list = (IList)Activator.CreateInstance(t); var et = t.GetGenericArguments()[0];
					foreach (var e in v.EnumerateArray()) list.Add(Convert(e, et));
					return list;
				}
				if (v.ValueKind == JsonValueKind.Object)   // a [Serializable] class or struct: its fields by name
				{
					object o = Activator.CreateInstance(t);
					foreach (var p in v.EnumerateObject()) o = SetMember(o, p.Name, p.Value, this);
					return o;
				}
				return System.Convert.ChangeType(v.ToString(), t, ci);
			}

			Object ToObject(JsonElement v, Type t)
			{
				if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("ref", out var r))
				{
					if (Root == null) return null;
					string path = r.GetString() ?? "";
					Transform tr = path.Length == 0 ? Root.transform : Root.transform.Find(path);
					if (tr == null) { Debug.LogWarning("Prefab " + What + ": no object at ref \"" + path + "\""); return null; }
					if (t == typeof(Transform) || t == typeof(Component)) return tr;
					if (typeof(Component).IsAssignableFrom(t)) return tr.gameObject.GetComponent(t);
					return tr.gameObject;
				}
				string asset = v.ValueKind == JsonValueKind.String ? v.GetString() : v.ValueKind == JsonValueKind.Object && v.TryGetProperty("asset", out var a) ? a.GetString() : null;
				if (string.IsNullOrEmpty(asset)) return null;
				var o = AssetLoader.Adapt(Src.Load(asset, t), t);
				if (o == null) Debug.LogWarning("Prefab " + What + ": missing asset \"" + asset + "\" (" + t.Name + ")");
				return o;
			}
		}

		// Sets a field (any visibility, up the base classes) or a settable property; returns the (possibly boxed struct) target.
		static object SetMember(object target, string name, JsonElement value, Ctx ctx)
		{
			// Unlike Unity serialization, which fills only public or [SerializeField] fields and
			// never properties, this writes a field of any visibility (readonly fields excepted)
			// or any settable property. It tries an exact name first and then a case-insensitive
			// one.
			const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			foreach (var ignoreCase in new[] { false, true })
				for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
				{
					var cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
					foreach (var fi in t.GetFields(F))
						if (string.Equals(fi.Name, name, cmp) && !fi.IsInitOnly) { fi.SetValue(target, ctx.Convert(value, fi.FieldType)); return target; }
					foreach (var pi in t.GetProperties(F))
						if (string.Equals(pi.Name, name, cmp) && pi.CanWrite && pi.GetIndexParameters().Length == 0) { pi.SetValue(target, ctx.Convert(value, pi.PropertyType)); return target; }
				}
			// Unity skips unknown serialized fields without a message. This stub logs a warning
			// and leaves the target as it was.
			Debug.LogWarning("Prefab " + ctx.What + ": " + target.GetType().Name + " has no member \"" + name + "\"");
			return target;
		}

		public static GameObject LoadPrefab(string fileName, byte[] bytes, AssetSource src)
		{
			using var doc = Parse(bytes, fileName);
			var ctx = new Ctx { Src = src, What = fileName };
			var pending = new List<(Component c, JsonElement e)>();
			using (Player.Building())
			{
				var root = Build(doc != null && doc.RootElement.ValueKind == JsonValueKind.Object ? doc.RootElement : default, null, pending, ctx);
				root.name = fileName;
				ctx.Root = root;
				// References given as "ref" paths are resolved only here, after the whole
				// hierarchy exists, so a component may point at objects declared later in the
				// file. In a material, Root stays null, so every "ref" there gives null.
				foreach (var (c, e) in pending)
					foreach (var p in e.EnumerateObject())
						if (p.Name != "type") SetMember(c, p.Name, p.Value, ctx);
				foreach (var (c, _) in pending)
					if (c is MonoBehaviour) SerializedDefaults.Apply(c);
				root.MarkAsAsset();
				return root;
			}
		}

		static GameObject Build(JsonElement e, Transform parent, List<(Component, JsonElement)> pending, Ctx ctx)
		{
			bool has = e.ValueKind == JsonValueKind.Object;
			string S(string k) => has && e.TryGetProperty(k, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
			bool Get(string k, out JsonElement v) { v = default; return has && e.TryGetProperty(k, out v) && v.ValueKind != JsonValueKind.Null; }
			var go = new GameObject(S("name") ?? "GameObject");
			var tr = go.transform;
			if (parent != null) tr.parent = parent;
			if (Get("position", out var pos)) tr.localPosition = (Vector3)ctx.Convert(pos, typeof(Vector3));
			if (Get("rotation", out var rot)) tr.localRotation = (Quaternion)ctx.Convert(rot, typeof(Quaternion));
			if (Get("scale", out var sc)) tr.localScale = (Vector3)ctx.Convert(sc, typeof(Vector3));
			if (S("tag") != null) go.tag = S("tag");
			if (Get("layer", out var layer)) go.layer = layer.GetInt32();
			if (Get("isStatic", out var st)) go.isStatic = st.GetBoolean();
			if (Get("components", out var comps))
				foreach (var c in comps.EnumerateArray())
				{
					string tn = c.TryGetProperty("type", out var tv) ? tv.GetString() : null;
					Type t = tn == null ? null : GameObject.FindType(tn);
					if (t == null) { Debug.LogWarning("Prefab " + ctx.What + ": unknown component type \"" + tn + "\""); continue; }
					Component comp = t == typeof(Transform) ? tr : go.AddComponent(t);
					if (comp != null) pending.Add((comp, c));
				}
			if (Get("children", out var kids))
				foreach (var k in kids.EnumerateArray()) Build(k, tr, pending, ctx);
			if (Get("active", out var act) && act.ValueKind == JsonValueKind.False) go.active = false;
			return go;
		}
	}
}
