// Stand-in for the Unity engine (UnityEngine.Object): fake null, Instantiate (hierarchy clone), Destroy at end of frame; written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int instanceId = ++nextId;
		string objName = "";
		internal bool isDestroyed;

		public virtual string name { get { return objName; } set { objName = value ?? ""; } }
		public override string ToString() { return isDestroyed ? "null" : name + " (" + GetType().Name + ")"; }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.isDestroyed; }
		public static implicit operator bool(Object exists) { return Alive(exists); }
		public static bool operator ==(Object x, Object y)
		{
			if (ReferenceEquals(x, y)) return true;
			if (ReferenceEquals(x, null)) return !Alive(y);
			if (ReferenceEquals(y, null)) return !Alive(x);
			return false;
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		// Plain assets (materials, meshes, textures) clone member-wise; ASSETS types may override.
		internal virtual Object CloneAsset() { var o = (Object)MemberwiseClone(); o.isDestroyed = false; o.objName = objName; return o; }

		public static Object Instantiate(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) { var copy = original.CloneAsset(); copy.name = original.name + "(Clone)"; return copy; }
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneTree(srcGo, null, map, pairs);
			clone.name = srcGo.name + "(Clone)";
			foreach (var p in pairs) { CopyFields(p.Key, p.Value, map); p.Value.CopyFrom(p.Key); }
			Player.ComeToLife(clone);
			return original is GameObject ? clone : (Object)map[original];
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return Instantiate(original);
			using (Player.Building())
			{
				Object result = Instantiate(original);
				GameObject go = result as GameObject ?? ((Component)result).gameObject;
				go.transform.position = position;
				go.transform.rotation = rotation;
				return result;
			}
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var dst = new GameObject(src.name);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.tag = src.tag; dst.layer = src.layer; dst.isStatic = src.isStatic;
			dst.activeSelf = src.activeSelf;
			Transform st = src.transform, dt = dst.transform;
			if (parent != null) dt.AttachRaw(parent);
			dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
			foreach (Component c in src.components.ToArray())
			{
				if (c is Transform || c.isDestroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(nc);
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			for (int i = 0; i < st.childCount; i++)
				if (!st.GetChild(i).gameObject.isDestroyed) CloneTree(st.GetChild(i).gameObject, dt, map, pairs);
			return dst;
		}

		// Copies every instance field of the concrete type and its bases down to (not including) Component.
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			// Copies every instance field, including private and non-serialized ones, and shares
			// references to plain class objects; Unity's Instantiate copies only serialized fields
			// and gives the clone its own copy of serializable class values.
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object r) ? r : o;
			if (v is Array a)
			{
				var copy = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(Remap(e, map));
				return copy;
			}
			return v;
		}

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead."); return; }
			Player.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { if (Alive(obj)) Player.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in Player.LiveObjects)
				foreach (Component c in go.components) if (type.IsInstanceOfType(c) && !c.isDestroyed) list.Add(c);
			return list.ToArray();
		}
		public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
	}
}
