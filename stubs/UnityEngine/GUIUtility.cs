// Stand-in for the engine's GUIUtility.
namespace UnityEngine
{
	public class GUIUtility
	{
		private static int nextControlId;

		public static string systemCopyBuffer { get; set; } = string.Empty;
		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }
		public static bool hasModalWindow => false;

		/// <summary>
		/// The arguments are ignored: each call returns a new id, never repeated across events.
		/// </summary>
		public static int GetControlID(FocusType focus)
		{
			return ++nextControlId;
		}

		public static int GetControlID(int hint, FocusType focus)
		{
			return ++nextControlId;
		}

		public static int GetControlID(int hint, FocusType focusType, Rect rect)
		{
			return ++nextControlId;
		}

		public static Vector2 GUIToScreenPoint(Vector2 guiPoint)
		{
			return guiPoint;
		}

		public static Vector2 ScreenToGUIPoint(Vector2 screenPoint)
		{
			return screenPoint;
		}

		public static Rect GUIToScreenRect(Rect guiRect)
		{
			return guiRect;
		}

		public static Rect ScreenToGUIRect(Rect screenRect)
		{
			return screenRect;
		}

		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
		}

		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
		}

		/// <summary>
		/// Unity throws here; this returns.
		/// </summary>
		public static void ExitGUI()
		{
		}
	}
}
