// Stand-in for the engine's Input, TouchPhase, TouchType, IMECompositionMode and DeviceOrientation.
using System;

namespace UnityEngine
{
	public class Input
	{
		public static bool anyKey => false;
		public static bool anyKeyDown => false;
		public static string inputString => string.Empty;
		public static Vector3 mousePosition => Vector3.zero;
		public static Vector2 mouseScrollDelta => Vector2.zero;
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

		public static bool GetKey(KeyCode key) => false;
		public static bool GetKey(string name) => false;
		public static bool GetKeyDown(KeyCode key) => false;
		public static bool GetKeyDown(string name) => false;
		public static bool GetKeyUp(KeyCode key) => false;
		public static bool GetKeyUp(string name) => false;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
		public static bool GetButton(string buttonName) => false;
		public static bool GetButtonDown(string buttonName) => false;
		public static bool GetButtonUp(string buttonName) => false;
		public static float GetAxis(string axisName) => 0f;
		public static float GetAxisRaw(string axisName) => 0f;
		public static string[] GetJoystickNames() => new string[0];

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static void ResetInputAxes()
		{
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
