// Stands in for UnityEngine.Input: a store of touches, mouse, keys and axes that the player fills between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334,
		JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339
	}

	public static class Input
	{
		static readonly List<Touch> touchList = new List<Touch>();
		static readonly Dictionary<KeyCode, bool> keys = new Dictionary<KeyCode, bool>(), prevKeys = new Dictionary<KeyCode, bool>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>(), prevButtons = new Dictionary<string, bool>();

		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; set; }
		public static bool multiTouchEnabled { get; set; }
		/// <summary>
		/// Fixed at true here, as is mousePresent, where Unity reports what the device supports.
		/// </summary>
		public static bool touchSupported { get { return true; } }
		public static bool mousePresent { get { return true; } }
		public static bool simulateMouseWithTouches { get; set; }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static int touchCount { get { return touchList.Count; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static string inputString { get; set; }

		static bool Held(Dictionary<KeyCode, bool> d, KeyCode k) { bool v; return d.TryGetValue(k, out v) && v; }
		public static bool GetKey(KeyCode key) { return Held(keys, key); }
		public static bool GetKeyDown(KeyCode key) { return Held(keys, key) && !Held(prevKeys, key); }
		public static bool GetKeyUp(KeyCode key) { return !Held(keys, key) && Held(prevKeys, key); }
		public static bool GetKey(string name) { return GetKey(Parse(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
		/// <summary>
		/// An unknown name gives KeyCode.None and so false, where Unity throws an
		/// ArgumentException; names are matched case-insensitively against the enum's member names,
		/// so a Unity key name with a space in it, such as "left shift", is not found.
		/// </summary>
		static KeyCode Parse(string name)
		{
			try { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
			catch (ArgumentException) { return KeyCode.None; }
		}
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKey { get { foreach (var p in keys) if (p.Value) return true; return false; } }
		public static bool anyKeyDown { get { foreach (var p in keys) if (p.Value && !Held(prevKeys, p.Key)) return true; return false; } }

		/// <summary>
		/// An axis never set reads 0 here, and GetButton gives false for a button never set, where
		/// Unity throws an ArgumentException for an axis or button not set up in its input manager.
		/// </summary>
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		/// <summary>
		/// Gives the same value as GetAxis here; Unity smooths GetAxis but not GetAxisRaw, while
		/// here both return exactly what SetAxis stored.
		/// </summary>
		public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
		public static bool GetButton(string buttonName) { bool v; return buttons.TryGetValue(buttonName, out v) && v; }
		public static bool GetButtonDown(string buttonName) { bool v; return GetButton(buttonName) && !(prevButtons.TryGetValue(buttonName, out v) && v); }
		public static bool GetButtonUp(string buttonName) { bool v; return !GetButton(buttonName) && prevButtons.TryGetValue(buttonName, out v) && v; }
		/// <summary>
		/// Only axes are cleared here; Unity's ResetInputAxes also makes keys and buttons read as
		/// released for a frame.
		/// </summary>
		public static void ResetInputAxes() { axes.Clear(); }

		// ---- for the player: set what the next frame reads ----
		/// <summary>Holds or releases a key (mouse buttons are KeyCode.Mouse0..6); Down/Up show for one frame.</summary>
		public static void SetKey(KeyCode key, bool held) { keys[key] = held; }
		public static void SetMouseButton(int button, bool held) { keys[KeyCode.Mouse0 + button] = held; }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetButton(string buttonName, bool held) { buttons[buttonName] = held; }
		/// <summary>Replaces the touches; after each frame Began/Moved become Stationary and Ended/Canceled ones go.</summary>
		public static void SetTouches(params Touch[] list) { touchList.Clear(); touchList.AddRange(list); }
		public static void AddTouch(int fingerId, Vector2 position, TouchPhase phase)
		{
			touchList.RemoveAll(t => t.fingerId == fingerId);
			touchList.Add(new Touch { fingerId = fingerId, position = position, rawPosition = position, phase = phase, tapCount = 1, deltaTime = Time.Step });
		}

		// The event OnGUI gets this frame: the left button going down or up, held and moved since the last frame, else a repaint.
		static Vector3 lastMousePosition;
		internal static Event MouseEvent()
		{
			EventType type = GetMouseButtonDown(0) ? EventType.MouseDown : GetMouseButtonUp(0) ? EventType.MouseUp : GetMouseButton(0) && mousePosition != lastMousePosition ? EventType.MouseDrag : EventType.Repaint;
			return new Event { type = type, mousePosition = new Vector2(mousePosition.x, Screen.height - mousePosition.y) };
		}

		internal static void EndFrame()
		{
			lastMousePosition = mousePosition;
			prevKeys.Clear();
			foreach (var p in keys) prevKeys[p.Key] = p.Value;
			prevButtons.Clear();
			foreach (var p in buttons) prevButtons[p.Key] = p.Value;
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++)
			{
				Touch t = touchList[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				touchList[i] = t;
			}
		}
		internal static void Reset()
		{
			touchList.Clear(); keys.Clear(); prevKeys.Clear(); axes.Clear(); buttons.Clear(); prevButtons.Clear();
			mousePosition = lastMousePosition = Vector3.zero;
			multiTouchEnabled = true;
		}
	}
}
