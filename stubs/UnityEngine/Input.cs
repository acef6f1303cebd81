// Stands in for the Unity engine: Input reports the keys, touches and mouse that the host feeds
// it (SetKey, SetTouches, SetMouse). EngineHost.Step takes a snapshot of the fed state at the
// start of each frame; the Down/Up calls compare it with the previous frame's.
using System.Collections.Generic;

namespace UnityEngine
{
	// Unity's own numbers (the game also casts plain ints to KeyCode).
	public enum KeyCode
	{
		Return = 13, Escape = 27,
		A = 97, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107,
		L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, T = 116, U = 117, V = 118,
		W = 119, X = 120, Y = 121, Z = 122,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287,
		RightShift = 303, LeftShift = 304, Menu = 319,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333,
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// fed by the host
		static readonly HashSet<KeyCode> keys_fed = new HashSet<KeyCode>();
		static Touch[] touches_fed = new Touch[0];
		static Vector3 mouse_fed;
		static bool button_fed;

		// this frame's snapshot and the previous frame's
		static HashSet<KeyCode> keys_now = new HashSet<KeyCode>();
		static HashSet<KeyCode> keys_old = new HashSet<KeyCode>();
		static Touch[] touches_now = new Touch[0];
		static Vector3 mouse_now;
		static bool button_now;
		static bool button_old;

		// Host's feed (not Unity API): a key held down or let go.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) keys_fed.Add(key);
			else keys_fed.Remove(key);
		}

		// Host's feed (not Unity API): the touches on the screen from now on (none: no arguments).
		public static void SetTouches(params Touch[] touches)
		{
			touches_fed = (Touch[])touches.Clone();
		}

		// Host's feed (not Unity API): the mouse position in pixels and whether button 0 is down.
		public static void SetMouse(Vector3 position, bool button0)
		{
			mouse_fed = position;
			button_fed = button0;
		}

		// Start of a frame (EngineHost.Step).
		internal static void frame()
		{
			keys_old = keys_now;
			keys_now = new HashSet<KeyCode>(keys_fed);
			touches_now = touches_fed;
			button_old = button_now;
			button_now = button_fed;
			mouse_now = mouse_fed;
		}

		internal static void reset()
		{
			keys_fed.Clear();
			keys_now = new HashSet<KeyCode>();
			keys_old = new HashSet<KeyCode>();
			touches_fed = touches_now = new Touch[0];
			mouse_fed = mouse_now = Vector3.zero;
			button_fed = button_now = button_old = false;
		}

		public static bool GetKey(KeyCode key) { return keys_now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys_now.Contains(key) && !keys_old.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys_now.Contains(key) && keys_old.Contains(key); }

		public static int touchCount { get { return touches_now.Length; } }
		public static Touch GetTouch(int index) { return touches_now[index]; }

		public static Vector3 mousePosition { get { return mouse_now; } }
		public static bool GetMouseButton(int button) { return button == 0 && button_now; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && button_now && !button_old; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !button_now && button_old; }
	}
}
