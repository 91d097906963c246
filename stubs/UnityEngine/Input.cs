// Stand-in for the engine's Input (the keys, buttons and mouse that the program or a test sets reach the game on the next frame), TouchPhase, TouchType, IMECompositionMode and DeviceOrientation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		private static readonly List<KeyValuePair<object, bool>> pending = new List<KeyValuePair<object, bool>>();
		private static readonly HashSet<object> held = new HashSet<object>();
		private static readonly HashSet<object> pressed = new HashSet<object>();
		private static readonly HashSet<object> released = new HashSet<object>();
		private static readonly List<KeyValuePair<KeyCode, bool>> keyEvents = new List<KeyValuePair<KeyCode, bool>>();
		private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		private static Vector2 pendingScroll;
		private static Vector2 scroll;
		private static string typed = string.Empty;

		public static bool anyKey => held.Count > 0;
		public static bool anyKeyDown => pressed.Count > 0;
		public static string inputString => typed;
		public static Vector3 mousePosition { get; private set; }
		public static Vector2 mouseScrollDelta => scroll;
		public static bool mousePresent => true;
		public static bool touchSupported => false;
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
		public static bool multiTouchEnabled { get; set; }
		public static bool simulateMouseWithTouches { get; set; }
		public static bool imeIsSelected => false;
		public static string compositionString => string.Empty;
		public static IMECompositionMode imeCompositionMode { get; set; }
		public static Vector2 compositionCursorPos { get; set; }
		public static Vector3 acceleration => Vector3.zero;
		public static DeviceOrientation deviceOrientation => DeviceOrientation.Unknown;
		public static bool backButtonLeavesApp { get; set; }

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKey(string name) => GetKey(KeyByName(name));
		public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
		public static bool GetKeyDown(string name) => GetKeyDown(KeyByName(name));
		public static bool GetKeyUp(KeyCode key) => released.Contains(key);
		public static bool GetKeyUp(string name) => GetKeyUp(KeyByName(name));
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static bool GetButton(string buttonName) => held.Contains(buttonName);
		public static bool GetButtonDown(string buttonName) => pressed.Contains(buttonName);
		public static bool GetButtonUp(string buttonName) => released.Contains(buttonName);
		/// <summary>
		/// Unknown axes read 0 and buttons that were never set read false, where Unity throws for
		/// names that are not set up; the values come back unsmoothed.
		/// </summary>
		public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll.y : axes.TryGetValue(axisName, out float value) ? value : 0f;
		public static float GetAxisRaw(string axisName) => GetAxis(axisName);
		public static string[] GetJoystickNames() => new string[0];

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static void ResetInputAxes()
		{
			held.Clear();
			axes.Clear();
		}

		/// <summary>
		/// SetKey, SetMouseButton and SetButton are not in Unity: they only queue a change, which
		/// NextFrame applies in order. So a press and a release queued together make GetKeyDown and
		/// GetKeyUp both true and GetKey false on that frame.
		/// </summary>
		public static void SetKey(KeyCode key, bool down)
		{
			pending.Add(new KeyValuePair<object, bool>(key, down));
		}

		public static void SetMouseButton(int button, bool down)
		{
			SetKey(KeyCode.Mouse0 + button, down);
		}

		public static void SetButton(string buttonName, bool down)
		{
			pending.Add(new KeyValuePair<object, bool>(buttonName, down));
		}

		public static void SetAxis(string axisName, float value)
		{
			axes[axisName] = value;
		}

		public static void SetMousePosition(Vector3 position)
		{
			mousePosition = position;
		}

		public static void Scroll(Vector2 delta)
		{
			pendingScroll += delta;
		}

		internal static IReadOnlyList<KeyValuePair<KeyCode, bool>> KeyEvents => keyEvents;

		private static KeyCode KeyByName(string name)
		{
			string plain = (name ?? string.Empty).Replace(" ", string.Empty);
			if (plain.Length == 1 && char.IsDigit(plain[0]))
			{
				return KeyCode.Alpha0 + (plain[0] - '0');
			}
			return Enum.TryParse(plain, true, out KeyCode key) ? key : throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		internal static void NextFrame()
		{
			pressed.Clear();
			released.Clear();
			keyEvents.Clear();
			typed = string.Empty;
			scroll = pendingScroll;
			pendingScroll = Vector2.zero;
			foreach (KeyValuePair<object, bool> change in pending)
			{
				if (change.Value)
				{
					if (held.Add(change.Key))
					{
						pressed.Add(change.Key);
						AddKeyEvent(change.Key, true);
						if (change.Key is KeyCode key && key >= KeyCode.Space && key <= KeyCode.Tilde)
						{
							bool shift = held.Contains(KeyCode.LeftShift) || held.Contains(KeyCode.RightShift);
							// inputString is built only from the key codes Space to Tilde pressed
							// this frame, upper-cased while Shift is held, not from system text
							// input.
							typed += shift ? char.ToUpperInvariant((char)key) : (char)key;
						}
					}
				}
				else if (held.Remove(change.Key))
				{
					released.Add(change.Key);
					AddKeyEvent(change.Key, false);
				}
			}
			pending.Clear();
		}

		private static void AddKeyEvent(object key, bool down)
		{
			if (key is KeyCode keyCode && keyCode < KeyCode.Mouse0)
			{
				keyEvents.Add(new KeyValuePair<KeyCode, bool>(keyCode, down));
			}
		}

		internal static void Reset()
		{
			pending.Clear();
			keyEvents.Clear();
			held.Clear();
			pressed.Clear();
			released.Clear();
			axes.Clear();
			pendingScroll = Vector2.zero;
			scroll = Vector2.zero;
			typed = string.Empty;
			mousePosition = Vector3.zero;
		}
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum TouchType
	{
		Direct = 0,
		Indirect = 1,
		Stylus = 2
	}

	public enum IMECompositionMode
	{
		Auto = 0,
		On = 1,
		Off = 2
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		FaceUp = 5,
		FaceDown = 6
	}
}
