/*
 * Base for a pin that tracks a world tile on screen. It stores the tile position, the sides it is
 * clamped to and an angle set by the controller. It also rotates an inner group to point from its
 * clamped on-screen spot back toward where the tile really projects.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public abstract class PinGeolocItem<TInfo> : UIShowable
	{
		[SerializeField]
		private UITransform rotatableGroup;

		[SerializeField]
		private UITransform coreGroup;

		[SerializeField]
		private float clusterCoreSpacing = 4f;

		private WorldPosition worldPosition = WorldPosition.Invalid;

		[System.NonSerialized]
		public GeolocClamping CurrentClamping;

		[System.NonSerialized]
		public float Angle;

		/// <summary>
		/// The unclamped screen point. It is kept between calls so that the one-argument
		/// SetPosition still rotates toward it.
		/// </summary>
		private Vector2 rawPosition = Vector2.zero;

		public ref WorldPosition WorldPosition => ref worldPosition;

		public bool ClampedHorizontally => (CurrentClamping & GeolocClamping.Horizontal) != 0;

		public bool ClampedVertically => (CurrentClamping & GeolocClamping.Vertical) != 0;

		public static int CompareByAngle(PinGeolocItem<TInfo> lhs, PinGeolocItem<TInfo> rhs)
		{
			return lhs.Angle.CompareTo(rhs.Angle);
		}

		public abstract bool IsBoundTo(ref TInfo geolocInfo);

		public void SetPosition(ref Vector2 rawPosition, ref Vector2 position)
		{
			this.rawPosition = rawPosition;
			base.UITransform.Position2D = position;
			UpdateBackgroundRotation();
		}

		public void SetPosition(ref Vector2 position)
		{
			base.UITransform.Position2D = position;
			UpdateBackgroundRotation();
		}

		public Rect ComputeCoreRect()
		{
			Rect rect = base.UITransform.Rect;
			// Example: a 40 by 40 core with spacing 4 gives a 44 by 44 rect whose x and y are
			// shifted by 22 from the transform rect's corner.
			Vector2 vector = this.coreGroup.WidthHeight + clusterCoreSpacing * Vector2.one;
			rect.width = vector.x;
			rect.height = vector.y;
			rect.x += vector.x * 0.5f;
			rect.y += vector.y * 0.5f;
			return rect;
		}

		public virtual void Unbind()
		{
			worldPosition = WorldPosition.Invalid;
			Angle = 0f;
			CurrentClamping = GeolocClamping.None;
		}

		protected void BindWorldPosition(int tileIndex)
		{
			worldPosition = new WorldPosition(tileIndex);
		}

		protected virtual void UpdateBackgroundRotation()
		{
			Vector2 vector = base.UITransform.Position2D - rawPosition;
			Vector3 rotation = this.rotatableGroup.Rotation;
			// Measured from the left-pointing axis and offset by 180, so a vector of (1, 0) gives
			// 0 degrees. An unclamped pin has a zero vector, for which Unity returns 0, giving
			// -180.
			rotation.z = Vector2.SignedAngle(new Vector2(-1f, 0f), vector) - 180f;
			this.rotatableGroup.Rotation = rotation;
		}
	}
}
