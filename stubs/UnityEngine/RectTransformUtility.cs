// Stand-in for the engine's RectTransformUtility.
using System;
using System.Globalization;

namespace UnityEngine
{
	public sealed class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
		{
			return RectangleContainsScreenPoint(rect, screenPoint, null);
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			if (rect == null || !ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local))
			{
				return false;
			}
			return rect.rect.Contains(local);
		}

		/// <summary>
		/// Ignores cam and always returns true, treating the screen point as a world point at z 0.
		/// Unity casts a ray from the camera onto the rect's plane and can return false.
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			localPoint = new Vector2(local.x, local.y);
			return true;
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect != null ? rect.position.z : 0f);
			return true;
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
			{
				return new Vector2(worldPoint.x, worldPoint.y);
			}
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}

		public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas)
		{
			return point;
		}

		public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas)
		{
			return rectTransform.rect;
		}
	}
}
