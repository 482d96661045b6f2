// Stand-in for the Unity engine: Input (mouse, touches, keys and axes set by the start), Touch, Screen, KeyCode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		S = 115
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static Vector3 mouse;
		static bool held, down, up;
		static Touch[] current = new Touch[0];
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		// The start's side: button edges and keys hold for the next frame only; touches go on as Stationary until Ended.
		// A held mouse (or the finger it mirrors) that moves gives this frame's "Mouse X"/"Mouse Y" (pixels * 0.1, Unity's sensitivity).
		public static void SetMouse(Vector3 screenPos, bool buttonHeld)
		{
			if (held && buttonHeld)
			{
				axes["Mouse X"] = (screenPos.x - mouse.x) * 0.1f;
				axes["Mouse Y"] = (screenPos.y - mouse.y) * 0.1f;
			}
			mouse = screenPos;
			down |= buttonHeld && !held;
			up |= !buttonHeld && held;
			held = buttonHeld;
		}

		public static void SetTouches(params Touch[] t)
		{
			current = t;
		}

		public static void SetKey(KeyCode k)
		{
			keys.Add(k);
		}

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
		/// <summary>
		/// GetKeyUp answers as GetKeyDown here, true on the frame a key is set; Unity reports it
		/// only on the frame the key is released.
		/// </summary>
		public static bool GetKeyUp(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(string name) { return Enum.TryParse(name, true, out KeyCode k) && keys.Contains(k); }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }

		internal static void EndFrame()
		{
			down = up = false;
			keys.Clear();
			axes.Remove("Mouse X");
			axes.Remove("Mouse Y");
			var left = new List<Touch>();
			foreach (Touch t in current)
				if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
					left.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary });
			current = left.ToArray();
		}

		internal static void Reset()
		{
			mouse = Vector3.zero;
			held = down = up = false;
			current = new Touch[0];
			keys.Clear();
			axes.Clear();
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
