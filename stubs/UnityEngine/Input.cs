// Stand-in for Unity's Input: the host sets the mouse, keys, typed text, axes and touches; a frame turns changes into Down/Up.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only these keys exist, and their numbers are not Unity's (where KeyCode.A is 97), so
	/// integers cast to KeyCode don't match.
	/// </summary>
	public enum KeyCode
	{
		None, A, B, D, E, G, Q, S, U, W,
		UpArrow, DownArrow, RightArrow, LeftArrow, Escape,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public sealed class Input
	{
		internal static Vector3 pendingMouse, mouse, previousMouse;
		internal static readonly bool[] pendingButtons = new bool[3], buttons = new bool[3], previousButtons = new bool[3];
		internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>(), previousKeys = new HashSet<KeyCode>();
		internal static string pendingString = string.Empty, typed = string.Empty;
		internal static readonly Dictionary<string, float> pendingAxes = new Dictionary<string, float>(), axes = new Dictionary<string, float>();
		internal static readonly List<Touch> touches = new List<Touch>();
		// where the mouse went down last (GUI controls answer a press that began inside them)
		internal static Vector3 mouseDownPosition;

		internal static void Reset()
		{
			pendingMouse = mouse = previousMouse = Vector3.zero;
			for (int i = 0; i < 3; i++) pendingButtons[i] = buttons[i] = previousButtons[i] = false;
			pendingKeys.Clear(); keys.Clear(); previousKeys.Clear();
			pendingString = typed = string.Empty;
			pendingAxes.Clear(); axes.Clear();
			touches.Clear();
		}

		internal static void BeginFrame()
		{
			previousMouse = mouse;
			mouse = pendingMouse;
			for (int i = 0; i < 3; i++)
			{
				previousButtons[i] = buttons[i];
				buttons[i] = pendingButtons[i];
			}
			if (buttons[0] && !previousButtons[0]) mouseDownPosition = mouse;
			previousKeys.Clear();
			previousKeys.UnionWith(keys);
			keys.Clear();
			keys.UnionWith(pendingKeys);
			typed = pendingString;
			pendingString = string.Empty;
			axes.Clear();
			foreach (KeyValuePair<string, float> a in pendingAxes) axes[a.Key] = a.Value;
			pendingAxes.Clear();
		}

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !previousButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && previousButtons[button]; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && previousKeys.Contains(key); }
		public static string inputString { get { return typed; } }

		public static bool anyKey
		{
			get { return keys.Count > 0 || typed.Length > 0 || buttons[0] || buttons[1] || buttons[2]; }
		}

		public static bool anyKeyDown
		{
			get
			{
				foreach (KeyCode k in keys) if (!previousKeys.Contains(k)) return true;
				return typed.Length > 0 || GetMouseButtonDown(0) || GetMouseButtonDown(1) || GetMouseButtonDown(2);
			}
		}

		// "Mouse X"/"Mouse Y" follow the mouse's movement (Unity's sensitivity 0.1 per pixel) unless the host sets them.
		public static float GetAxis(string axisName)
		{
			if (axes.TryGetValue(axisName, out float v)) return v;
			if (axisName == "Mouse X") return (mouse.x - previousMouse.x) * 0.1f;
			if (axisName == "Mouse Y") return (mouse.y - previousMouse.y) * 0.1f;
			return 0f;
		}

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public static partial class Host
	{
		// Mouse position in screen pixels, y upwards (as Unity's Input.mousePosition); takes effect with the next frame.
		public static void SetMousePosition(float x, float y) { Input.pendingMouse = new Vector3(x, y, 0f); }
		public static void SetMouseButton(int button, bool held) { Input.pendingButtons[button] = held; }

		public static void SetKey(KeyCode key, bool held)
		{
			if (held) Input.pendingKeys.Add(key);
			else Input.pendingKeys.Remove(key);
		}

		// Text typed during the next frame (Input.inputString).
		public static void TypeString(string text) { Input.pendingString += text; }
		// An axis value for the next frame only (e.g. "Mouse ScrollWheel").
		public static void SetAxis(string axisName, float value) { Input.pendingAxes[axisName] = value; }

		public static void SetTouches(params Vector2[] positions)
		{
			Input.touches.Clear();
			for (int i = 0; i < positions.Length; i++)
				Input.touches.Add(new Touch { fingerId = i, position = positions[i], phase = TouchPhase.Began });
		}
	}
}
