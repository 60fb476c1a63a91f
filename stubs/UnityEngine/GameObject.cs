// Stand-in for the Unity engine (UnityEngine.GameObject): components, active flag (Unity 3: per object), tags, SendMessage, Find; written from the game's callers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset, dontDestroyOnLoad, activeSelf = true;
		Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Player.Register(this);
			tr = new Transform();
			Attach(tr);
			tr.awoken = true;
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
		/// defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }

		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (activeSelf == value) return;
				activeSelf = value;
				if (isAsset || isDestroyed) return;
				if (value) Player.ComeToLife(this, false);
				else Player.Deactivated(this);
			}
		}
		public void SetActiveRecursively(bool state)
		{
			active = state;
			for (int i = 0; i < tr.childCount; i++) tr.GetChild(i).gameObject.SetActiveRecursively(state);
		}

		// Removes this object and its children from the live scene: they become assets (prefabs, models).
		internal void MarkAsAsset()
		{
			isAsset = true;
			for (int i = 0; i < tr.childCount; i++) tr.GetChild(i).gameObject.MarkAsAsset();
		}

		internal void Attach(Component c)
		{
			c.attachedTo = this;
			components.Add(c);
			if (!isAsset) Player.RegisterComponent(c);
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
			{ Debug.LogError("AddComponent: " + componentType + " is not a component type"); return null; }
			if (componentType == typeof(Transform)) return tr;
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (!isAsset) Player.ComeToLife(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			Type t = FindType(className);
			if (t == null) { Debug.LogError("AddComponent: no component class named '" + className + "'"); return null; }
			return AddComponent(t);
		}

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		internal static Type FindType(string simpleName)
		{
			lock (typeCache)
			{
				if (typeCache.TryGetValue(simpleName, out Type hit)) return hit;
				Type found = null;
				var asms = new List<Assembly> { typeof(GameObject).Assembly };
				foreach (var a in AppDomain.CurrentDomain.GetAssemblies()) if (a != asms[0]) asms.Add(a);
				foreach (var a in asms)
				{
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (var t in types)
						if (t != null && t.Name == simpleName && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
					if (found != null) break;
				}
				if (found != null) typeCache[simpleName] = found;
				else if (!referencedLoaded) { referencedLoaded = true; LoadReferenced(); return FindType(simpleName); }
				return found;
			}
		}

		// The game's assembly may not be loaded yet when a prefab or AddComponent(string) first names one of its scripts.
		static bool referencedLoaded;
		static void LoadReferenced()
		{
			var names = new List<AssemblyName> { new AssemblyName("Game") };
			var entry = Assembly.GetEntryAssembly();
			if (entry != null) names.AddRange(entry.GetReferencedAssemblies());
			foreach (var n in names) { try { Assembly.Load(n); } catch (Exception) { } }
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (!c.isDestroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { Type t = FindType(type); return t == null ? null : GetComponent(t); }
		public Component[] GetComponents(Type type) { return components.FindAll(c => !c.isDestroyed && type.IsInstanceOfType(c)).ToArray(); }

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(this, type, includeInactive, list);
			return list.ToArray();
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !go.activeSelf) return;
			list.AddRange(go.GetComponents(type));
			for (int i = 0; i < go.tr.childCount; i++) Collect(go.tr.GetChild(i).gameObject, type, includeInactive, list);
		}

		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }
		public AudioSource audio { get { return (AudioSource)GetComponent(typeof(AudioSource)); } }
		public Collider collider { get { return (Collider)GetComponent(typeof(Collider)); } }
		public Camera camera { get { return (Camera)GetComponent(typeof(Camera)); } }
		public ParticleEmitter particleEmitter { get { return (ParticleEmitter)GetComponent(typeof(ParticleEmitter)); } }
		public GUIText guiText { get { return (GUIText)GetComponent(typeof(GUIText)); } }
		public GUITexture guiTexture { get { return (GUITexture)GetComponent(typeof(GUITexture)); } }

		public void SendMessage(string methodName) { SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, true, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, false, options); }
		void SendMessage(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || c.isDestroyed) continue;
				if (Player.TryCall(mb, methodName, value, hasValue, out object result))
				{
					received = true;
					if (result is System.Collections.IEnumerator e) mb.StartCoroutine(e);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Player.LiveObjects) if (go.activeSelf && go.name == name) return go;
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in Player.LiveObjects) if (go.activeSelf && go.tag == tag) return go;
			return null;
		}
	}
}
