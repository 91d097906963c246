// Stand-in for the engine's GUILayoutUtility.
namespace UnityEngine
{
	public class GUILayoutUtility
	{
		private static Rect lastRect = new Rect(0f, 0f, 1f, 1f);

		/// <summary>
		/// Unity places the rect through automatic layout. This stub always puts it at the origin
		/// with the given size and keeps it for GetLastRect.
		/// </summary>
		public static Rect GetRect(float width, float height)
		{
			lastRect = new Rect(0f, 0f, width, height);
			return lastRect;
		}

		public static Rect GetRect(float width, float height, params GUILayoutOption[] options)
		{
			return GetRect(width, height);
		}

		public static Rect GetRect(float width, float height, GUIStyle style)
		{
			return GetRect(width, height);
		}

		public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options)
		{
			return GetRect(width, height);
		}

		public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight)
		{
			return GetRect(minWidth, minHeight);
		}

		public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight, params GUILayoutOption[] options)
		{
			return GetRect(minWidth, minHeight);
		}

		public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight, GUIStyle style, params GUILayoutOption[] options)
		{
			return GetRect(minWidth, minHeight);
		}

		public static Rect GetRect(GUIContent content, GUIStyle style)
		{
			Vector2 size = (style ?? GUIStyle.none).CalcSize(content);
			return GetRect(size.x, size.y);
		}

		public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
		{
			return GetRect(content, style);
		}

		public static Rect GetLastRect()
		{
			return lastRect;
		}

		public static Rect GetAspectRect(float aspect)
		{
			return GetRect(100f * aspect, 100f);
		}

		public static Rect GetAspectRect(float aspect, params GUILayoutOption[] options)
		{
			return GetRect(100f * aspect, 100f);
		}
	}
}
