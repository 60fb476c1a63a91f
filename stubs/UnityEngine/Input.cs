// Stand-in for the Unity engine (UnityEngine.Input, Touch, AccelerationEvent, KeyCode): input set by the host and edge-detected per frame; written from the game's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
		public int tapCount { get; internal set; }
	}

	public struct AccelerationEvent
	{
		public Vector3 acceleration { get; internal set; }
		public float deltaTime { get; internal set; }
	}

	public static class Input
	{
		static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3], pendDown = new bool[3], pendUp = new bool[3];
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), pendKeys = new HashSet<KeyCode>();
		static string pendString = "", frameString = "";
		static Touch[] frameTouches = new Touch[0];
		static Vector2[] touchPositions = new Vector2[0];
		static Vector3 accel = new Vector3(0, 0, -1);
		static readonly List<AccelerationEvent> pendAccel = new List<AccelerationEvent>();
		static AccelerationEvent[] frameAccel = new AccelerationEvent[0];

		public static Vector3 mousePosition { get; private set; }
		// Where the left button went down (screen pixels, bottom-left origin); the GUI tests presses against it.
		internal static Vector3 pressPosition { get; private set; }

		// ---- host side ----
		public static void SetMousePosition(Vector3 screenPos) { mousePosition = screenPos; }
		public static void SetMouseButton(int button, bool isHeld)
		{
			if (button < 0 || button > 2 || held[button] == isHeld) return;
			held[button] = isHeld;
			if (isHeld) { pendDown[button] = true; if (button == 0) pressPosition = mousePosition; }
			else pendUp[button] = true;
		}
		public static void PressKey(KeyCode k) { pendKeys.Add(k); }
		public static void SetInputString(string s) { pendString += s ?? ""; }
		public static void SetTouches(params Vector2[] positions) { touchPositions = positions ?? new Vector2[0]; }
		public static void SetAcceleration(Vector3 a) { accel = a; pendAccel.Add(new AccelerationEvent { acceleration = a, deltaTime = Player.FrameStep }); }

		internal static void BeginFrame()
		{
			for (int i = 0; i < 3; i++) { down[i] = pendDown[i]; up[i] = pendUp[i]; pendDown[i] = pendUp[i] = false; }
			keysDown.Clear(); keysDown.UnionWith(pendKeys); pendKeys.Clear();
			frameString = pendString; pendString = "";
			frameAccel = pendAccel.ToArray(); pendAccel.Clear();
			var old = frameTouches;
			frameTouches = new Touch[touchPositions.Length];
			for (int i = 0; i < frameTouches.Length; i++)
			{
				bool had = i < old.Length;
				Vector2 d = had ? touchPositions[i] - old[i].position : Vector2.zero;
				// Unlike Unity, tapCount is always 1 and fingerId is the slot index. A finger that
				// leaves simply disappears from the array, so no touch is ever reported as Ended
				// or Canceled.
				frameTouches[i] = new Touch { fingerId = i, position = touchPositions[i], deltaPosition = d, tapCount = 1,
					phase = !had ? TouchPhase.Began : (d.sqrMagnitude > 0 ? TouchPhase.Moved : TouchPhase.Stationary) };
			}
		}

		internal static void Reset()
		{
			for (int i = 0; i < 3; i++) held[i] = down[i] = up[i] = pendDown[i] = pendUp[i] = false;
			keysDown.Clear(); pendKeys.Clear(); pendString = frameString = "";
			frameTouches = new Touch[0]; touchPositions = new Vector2[0]; accel = new Vector3(0, 0, -1);
			pendAccel.Clear(); frameAccel = new AccelerationEvent[0];
			mousePosition = Vector3.zero; pressPosition = Vector3.zero;
		}

		// ---- game side ----
		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && held[button]; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && down[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && up[button]; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static string inputString { get { return frameString; } }

		public static int touchCount { get { return frameTouches.Length; } }
		public static Touch GetTouch(int index) { return frameTouches[index]; }
		public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }

		public static Vector3 acceleration { get { return accel; } }
		public static int accelerationEventCount { get { return frameAccel.Length; } }
		public static AccelerationEvent GetAccelerationEvent(int index) { return frameAccel[index]; }
	}
}
