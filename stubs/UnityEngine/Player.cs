// Stand-in for the Unity engine's player: the host API, scenes, the frame loop, Awake/Start/Update calls and the coroutine scheduler; written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done, endOfFrame;
		internal int resumeFrame;
		internal IPending pending;
		internal Coroutine child;
		internal Coroutine() { }
	}

	public sealed class WaitForEndOfFrame { }

	public class AsyncOperation : IPending
	{
		internal bool done;
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0f; } }
	}

	public static class Player
	{
		/// <summary>
		/// Each frame stands for this fixed span: RunSeconds turns seconds into a frame count with
		/// it, and Frame hands it to Time.BeginFrame. In Unity, a frame's length follows the real
		/// time that passed.
		/// </summary>
		public const float FrameStep = 1f / 30f;

		sealed class Scene { public int index; public string name; public Action builder; }
		sealed class Load { public Scene scene; public bool additive; public AsyncOperation op; }

		static readonly List<Scene> scenes = new List<Scene>();
		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static readonly List<GUIElement> guiElements = new List<GUIElement>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<Load> loads = new List<Load>();
		static readonly List<Component> deferred = new List<Component>();
		static int buildDepth;
		static float fixedAccumulator;
		static string lastScreen = "";

		public static List<string> LoadedSceneNames { get; } = new List<string>();
		internal static int loadedLevel = -1;
		internal static string loadedLevelName = "";
		internal static bool IsLoadingLevel { get { return loads.Count > 0; } }

		public static void Reset()
		{
			foreach (var go in live) { go.isDestroyed = true; foreach (var c in go.components) c.isDestroyed = true; }
			live.Clear(); scripts.Clear(); guiElements.Clear(); cameras.Clear(); coroutines.Clear();
			destroyQueue.Clear(); loads.Clear(); deferred.Clear(); scenes.Clear(); LoadedSceneNames.Clear();
			buildDepth = 0; fixedAccumulator = 0; lastScreen = ""; loadedLevel = -1; loadedLevelName = "";
			Time.Reset(); Input.Reset(); GUI.Reset(); Application.Reset(); Resources.ClearCache(); Debug.Lines.Clear(); dueStamp = -1;
		}

		public static void RegisterScene(int buildIndex, string name, Action builder)
		{
			scenes.RemoveAll(s => s.index == buildIndex);
			scenes.Add(new Scene { index = buildIndex, name = name, builder = builder });
		}

		public static void LoadFirstScene(int index)
		{
			if (QueueLoad(index, false, null)) ProcessLoads(false); // Unity sends no OnLevelWasLoaded for the first scene
		}

		internal static bool QueueLoad(object level, bool additive, AsyncOperation op)
		{
			Scene s = level is int i ? scenes.Find(x => x.index == i) : scenes.Find(x => x.name == (string)level);
			if (s == null)
			{
				Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			loads.Add(new Load { scene = s, additive = additive, op = op });
			return true;
		}

		static void ProcessLoads(bool notify = true)
		{
			while (loads.Count > 0)
			{
				Load l = loads[0];
				loads.RemoveAt(0);
				if (!l.additive)
				{
					foreach (GameObject go in live.ToArray())
						if (!go.isDestroyed && !go.isAsset && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
					LoadedSceneNames.Clear();
					loadedLevel = l.scene.index; loadedLevelName = l.scene.name;
					Time.timeSinceLevelLoad = 0;
				}
				using (Building())
				{
					l.scene.builder?.Invoke();
					foreach (Component c in deferred.ToArray())
						if (c is MonoBehaviour && !c.isDestroyed && !c.gameObject.isAsset) SerializedDefaults.Apply(c);
				}
				LoadedSceneNames.Add(l.scene.name);
				if (l.op != null) l.op.done = true;
				if (!l.additive && notify)
					foreach (MonoBehaviour mb in scripts.ToArray())
						if (Live(mb) && mb.awoken) Call(mb, "OnLevelWasLoaded", l.scene.index, true);
			}
		}

		// ---- objects coming to life ----
		sealed class BuildScope : IDisposable
		{
			bool closed;
			public void Dispose()
			{
				if (closed) return;
				closed = true;
				if (--buildDepth > 0) return;
				var list = deferred.ToArray();
				deferred.Clear();
				foreach (var c in list) Wake(c);
			}
		}
		internal static IDisposable Building() { buildDepth++; return new BuildScope(); }

		internal static void Register(GameObject go) { live.Add(go); }
		internal static void RegisterComponent(Component c)
		{
			if (c is MonoBehaviour mb) scripts.Add(mb);
			else if (c is GUIElement ge) guiElements.Add(ge);
			else if (c is Camera cam) cameras.Add(cam);
		}

		internal static IEnumerable<GameObject> LiveObjects
		{
			get { for (int i = 0; i < live.Count; i++) { var g = live[i]; if (!g.isDestroyed && !g.isAsset) yield return g; } }
		}

		internal static bool Live(Component c)
		{
			GameObject go = c.attachedTo;
			return !c.isDestroyed && go != null && !go.isDestroyed && !go.isAsset;
		}
		static bool Eligible(MonoBehaviour mb) { return Live(mb) && mb.awoken && mb.gameObject.activeSelf && mb.enabled; }

		internal static void ComeToLife(Component c)
		{
			if (buildDepth > 0) deferred.Add(c); else Wake(c);
		}
		internal static void ComeToLife(GameObject go, bool withChildren = true)
		{
			foreach (var c in go.components.ToArray()) if (!(c is Transform)) ComeToLife(c);
			if (withChildren)
				for (int i = 0; i < go.transform.childCount; i++) ComeToLife(go.transform.GetChild(i).gameObject, true);
		}
		static void Wake(Component c)
		{
			if (c.awoken || !Live(c) || !c.gameObject.activeSelf) return;
			c.awoken = true;
			if (c is MonoBehaviour mb)
			{
				Call(mb, "Awake", null, false);
				if (mb.enabled && Live(mb)) Call(mb, "OnEnable", null, false);
			}
		}
		internal static void Deactivated(GameObject go)
		{
			foreach (var co in coroutines) if (co.owner.attachedTo == go) co.done = true;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && mb.enabled) Call(mb, "OnDisable", null, false);
		}

		// ---- calling script methods by name ----
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static MethodInfo[] Methods(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out var hit)) return hit;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
			return methodCache[(type, name)] = list.ToArray();
		}

		// Finds a method by name (public or private, any class in the hierarchy) and calls it; false when there is none.
		internal static bool TryCall(MonoBehaviour mb, string name, object arg, bool hasArg, out object result)
		{
			result = null;
			MethodInfo zero = null, one = null;
			foreach (var m in Methods(mb.GetType(), name))
			{
				var ps = m.GetParameters();
				if (ps.Length == 0) { if (zero == null) zero = m; }
				else if (one == null && (arg == null ? !ps[0].ParameterType.IsValueType || !hasArg : ps[0].ParameterType.IsInstanceOfType(arg))) one = m;
			}
			// With no argument the zero-parameter overload wins; if there is only a one-parameter
			// method, such as Update(int), it is still called with a default value. Unity does not
			// call such an event method and reports a script error instead.
			MethodInfo pick = hasArg ? (one ?? zero) : (zero ?? one);
			if (pick == null) return false;
			object[] args = null;
			if (pick.GetParameters().Length == 1)
			{
				Type pt = pick.GetParameters()[0].ParameterType;
				args = new[] { hasArg && arg != null ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { result = pick.Invoke(mb, args); }
			catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
			return true;
		}
		internal static void Report(Exception e) { Debug.LogException(e); }
		internal static object Call(MonoBehaviour mb, string name, object arg, bool hasArg)
		{
			TryCall(mb, name, arg, hasArg, out object r);
			return r;
		}
		internal static void Invoke(MonoBehaviour mb, string name) { Call(mb, name, null, false); }

		static void EnsureStarted(MonoBehaviour mb)
		{
			if (mb.started) return;
			mb.started = true;
			if (Call(mb, "Start", null, false) is IEnumerator e) StartCoroutine(mb, e);
		}
		static void CallAll(string name)
		{
			foreach (var mb in scripts.ToArray())
			{
				if (!Eligible(mb)) continue;
				EnsureStarted(mb);
				if (Methods(mb.GetType(), name).Length > 0 && Eligible(mb)) Call(mb, name, null, false);
			}
		}
		static void Broadcast(string name, object arg, bool hasArg)
		{
			foreach (var mb in scripts.ToArray())
				if (Live(mb) && mb.awoken) Call(mb, name, arg, hasArg);
		}
		public static void SendApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused, true); }
		public static void SendApplicationFocus(bool focused) { Broadcast("OnApplicationFocus", focused, true); }
		public static void SendApplicationQuit() { Broadcast("OnApplicationQuit", null, false); }

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, routine = routine };
			if (routine == null) { co.done = true; return co; }
			if (!Live(owner) || !owner.gameObject.activeSelf)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				co.done = true;
				return co;
			}
			coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner) { foreach (var co in coroutines) if (co.owner == owner) co.done = true; }

		static void Advance(Coroutine co)
		{
			co.pending = null; co.child = null; co.endOfFrame = false;
			if (!Live(co.owner) || !co.owner.gameObject.activeSelf) { co.done = true; return; }
			try
			{
				if (!co.routine.MoveNext()) { Finish(co); return; }
			}
			catch (Exception e) { Finish(co); Report(e); return; }
			object y = co.routine.Current;
			if (y is WaitForEndOfFrame) co.endOfFrame = true;
			else if (y is IPending p) { co.pending = p; co.resumeFrame = Time.frameCount + 1; }
			else if (y is Coroutine c) co.child = c;
			else if (y is IEnumerator nested) co.child = StartCoroutine(co.owner, nested);
			else co.resumeFrame = Time.frameCount + 1;
		}

		// A coroutine waiting on this one resumes at once, as in Unity.
		static void Finish(Coroutine co)
		{
			co.done = true;
			foreach (var w in coroutines.ToArray()) if (!w.done && w.child == co) Advance(w);
		}

		static bool Ready(Coroutine co)
		{
			if (co.endOfFrame) return false;
			if (co.child != null) return co.child.done;
			if (co.pending != null) return co.pending.isDone && Time.frameCount >= co.resumeFrame;
			return Time.frameCount >= co.resumeFrame;
		}

		static void StepCoroutines()
		{
			foreach (var co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (!Live(co.owner)) { co.done = true; continue; }
				if (Ready(co)) Advance(co);
			}
		}

		// ---- destroying ----
		internal static void QueueDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); dueStamp = -1; }

		static readonly HashSet<Object> due = new HashSet<Object>();
		static float dueStamp = -1;
		// True when a due Destroy is queued for o, its GameObject or any parent of it (physics skips such colliders).
		internal static bool DestroyPending(Object o)
		{
			if (destroyQueue.Count == 0 || ReferenceEquals(o, null)) return false;
			if (dueStamp != Time.time)
			{
				due.Clear();
				foreach (var e in destroyQueue) if (e.Value <= Time.time) due.Add(e.Key);
				dueStamp = Time.time;
			}
			if (due.Count == 0) return false;
			if (due.Contains(o)) return true;
			GameObject go = o as GameObject ?? (o as Component)?.attachedTo;
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
				if (due.Contains(t.gameObject)) return true;
			return false;
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.isDestroyed) return;
			if (obj is GameObject go)
			{
				Transform t = go.transform;
				for (int i = t.childCount - 1; i >= 0; i--) DestroyNow(t.GetChild(i).gameObject);
				foreach (var c in go.components.ToArray()) DestroyComponent(c);
				go.isDestroyed = true;
				if (t.parent != null) t.parent.DetachChild(t);
			}
			else if (obj is Component comp)
			{
				DestroyComponent(comp);
				comp.attachedTo?.components.Remove(comp);
			}
			else obj.isDestroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			if (c.isDestroyed) return;
			if (c is MonoBehaviour mb && mb.awoken && Live(mb))
			{
				if (mb.enabled && mb.gameObject.activeSelf) Call(mb, "OnDisable", null, false);
				Call(mb, "OnDestroy", null, false);
				StopCoroutines(mb);
			}
			c.isDestroyed = true;
		}

		// ---- the frame ----
		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void RunSeconds(float realSeconds) { Frames((int)Math.Ceiling(realSeconds / FrameStep - 1e-4)); }

		public static void Frame()
		{
			Time.BeginFrame(FrameStep);
			Input.BeginFrame();
			foreach (var mb in scripts.ToArray()) if (Eligible(mb)) EnsureStarted(mb);

			fixedAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			while (Time.timeScale > 0 && fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Time.fixedTime += Time.fixedDeltaTime;
				CallAll("FixedUpdate");
			}
			Time.deltaTime = frameDelta;

			CallAll("Update");
			StepCoroutines();
			CallAll("LateUpdate");

			GUI.BeginFrame();
			foreach (var mb in scripts.ToArray())
			{
				if (!Eligible(mb) || Methods(mb.GetType(), "OnGUI").Length == 0) continue;
				EnsureStarted(mb);
				if (!Eligible(mb)) continue;
				GUI.BeginScript();
				// Called once per frame in this stub; Unity calls OnGUI several times a frame,
				// once for each GUI event such as layout and repaint.
				Call(mb, "OnGUI", null, false);
			}
			GUI.EndFrame();

			foreach (var co in coroutines.ToArray())
				if (!co.done && co.endOfFrame) { if (Live(co.owner)) Advance(co); else co.done = true; }

			var dueNow = destroyQueue.FindAll(e => e.Value <= Time.time);
			destroyQueue.RemoveAll(e => e.Value <= Time.time);
			foreach (var e in dueNow) DestroyNow(e.Key);
			dueStamp = -1;
			lastScreen = Snapshot(); // Unity destroys before it draws

			ProcessLoads();

			live.RemoveAll(g => g.isDestroyed || g.isAsset);
			scripts.RemoveAll(c => !Live(c));
			guiElements.RemoveAll(c => !Live(c));
			cameras.RemoveAll(c => !Live(c));
			coroutines.RemoveAll(c => c.done);
		}

		// ---- what is on screen ----
		public static string ScreenText() { return lastScreen; }

		static string Snapshot()
		{
			var sb = new StringBuilder();
			foreach (var ge in guiElements)
			{
				if (!Live(ge) || !ge.gameObject.activeSelf || !ge.enabled) continue;
				// A GUITexture's colour is doubled when drawn (0.5 is neutral), so its shown opacity is 2 * alpha.
				if (ge is GUITexture gt)
					sb.Append("GUITexture \"").Append(gt.texture == null ? "" : gt.texture.name).Append("\" ").Append(GUI.Fmt(gt.GetScreenRect())).Append(GUI.Alpha(Math.Min(1f, gt.color.a * 2f))).Append('\n');
				else if (ge is GUIText tx)
				{
					Vector3 p = tx.transform.position;
					float x = p.x * Screen.width + tx.pixelOffset.x, y = p.y * Screen.height + tx.pixelOffset.y;
					float a = tx.material != null ? tx.material.color.a : 1f;
					sb.Append("GUIText \"").Append(GUI.OneLine(tx.text)).Append("\" [").Append(GUI.F(x)).Append(',').Append(GUI.F(y)).Append(']').Append(GUI.Alpha(a)).Append('\n');
				}
			}
			foreach (var line in GUI.lastItems) sb.Append(line).Append('\n');
			// What is playing: one line per playing AudioSource on an active object.
			foreach (var go in LiveObjects)
				foreach (var c in go.components)
					if (c is AudioSource a && go.activeSelf && a.enabled && a.isPlaying)
						sb.Append("AudioSource \"").Append(go.name).Append("\" \"").Append(a.clip.name).Append("\" volume=").Append(System.Math.Round(a.volume, 2).ToString(System.Globalization.CultureInfo.InvariantCulture)).Append('\n');
			return sb.ToString();
		}
	}
}
