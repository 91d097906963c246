using Cyrotor.UI;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// A gauge drawn along an elliptic arc inscribed in its rect: the background covers the whole
	/// arc, the next value bar is drawn over it and the main value bar on top. Values are ratios
	/// between 0 and 1; the ends of the arc are drawn by <see cref="EllipticGauge_Extremity"/>
	/// children.
	/// </summary>
	[RequireComponent(typeof(UITransform))]
	[ExecuteInEditMode]
	public class EllipticGauge : UIWidget
	{
		/// <summary>
		/// The number of line segments the whole arc is made of.
		/// </summary>
		private const int ArcSegmentCount = 48;

		[SerializeField]
		[Range(0f, 1f)]
		private float mainValue;

		[SerializeField]
		[Range(0f, 1f)]
		private float nextValue;

		/// <summary>
		/// Where the arc starts, in degrees, counter-clockwise from the right of the ellipse.
		/// </summary>
		[SerializeField]
		private float startAngle = 225f;

		/// <summary>
		/// How far the arc goes, in degrees; a negative sweep goes clockwise.
		/// </summary>
		[SerializeField]
		private float sweepAngle = -270f;

		[SerializeField]
		private float thickness = 4f;

		[SerializeField]
		private Color backgroundColor = Color.black;

		[SerializeField]
		private Color mainBarColor = Color.white;

		[SerializeField]
		private Color nextBarColor = Color.white;

		[NonSerialized]
		private PathBuilder backgroundPath;

		[NonSerialized]
		private PathBuilder mainBarPath;

		[NonSerialized]
		private PathBuilder nextBarPath;

		/// <summary>
		/// The main value, clamped between 0 and 1.
		/// </summary>
		public float MainValue
		{
			get
			{
				return this.mainValue;
			}
			set
			{
				this.mainValue = Mathf.Clamp01(value);
				this.BuildPaths();
			}
		}

		/// <summary>
		/// The next value, clamped between 0 and 1; it shows past the main value only when it is
		/// greater.
		/// </summary>
		public float NextValue
		{
			get
			{
				return this.nextValue;
			}
			set
			{
				this.nextValue = Mathf.Clamp01(value);
				this.BuildPaths();
			}
		}

		public Color BackgroundColor
		{
			get
			{
				return this.backgroundColor;
			}
			set
			{
				this.backgroundColor = value;
			}
		}

		public Color MainBarColor
		{
			get
			{
				return this.mainBarColor;
			}
			set
			{
				this.mainBarColor = value;
			}
		}

		public Color NextBarColor
		{
			get
			{
				return this.nextBarColor;
			}
			set
			{
				this.nextBarColor = value;
			}
		}

		protected override void Load()
		{
			base.Load();
			this.BuildPaths();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			if (this.Loaded)
			{
				this.BuildPaths();
			}
		}

		protected sealed override void OnTransformLocalRectChanged()
		{
			if (this.Loaded)
			{
				this.BuildPaths();
			}
		}

		/// <summary>
		/// The background is drawn first, then the next value bar, then the main value bar on top.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			Matrix4x4 matrix = this.UITransform.LocalToGlobalMatrix;
			drawer.Path(matrix, ref this.backgroundPath, this.thickness, StaticString.Empty, UITexture.White, this.backgroundColor);
			if (this.nextValue > this.mainValue)
			{
				drawer.Path(matrix, ref this.nextBarPath, this.thickness, StaticString.Empty, UITexture.White, this.nextBarColor);
			}
			if (this.mainValue > 0f)
			{
				drawer.Path(matrix, ref this.mainBarPath, this.thickness, StaticString.Empty, UITexture.White, this.mainBarColor);
			}
		}

		private void BuildPaths()
		{
			this.BuildArc(ref this.backgroundPath, 0f, 1f);
			this.BuildArc(ref this.mainBarPath, 0f, this.mainValue);
			this.BuildArc(ref this.nextBarPath, this.mainValue, Mathf.Max(this.mainValue, this.nextValue));
		}

		/// <summary>
		/// Builds the part of the arc between two ratios of it, as line segments on the ellipse
		/// inscribed in the local rect (inset by half the thickness).
		/// </summary>
		private void BuildArc(ref PathBuilder path, float fromRatio, float toRatio)
		{
			path.Clear();
			if (this.UITransform == null || toRatio <= fromRatio)
			{
				return;
			}
			Rect rect = this.UITransform.LocalRect;
			Vector2 center = rect.center;
			Vector2 radius = new Vector2(Mathf.Max(0f, rect.width - this.thickness) * 0.5f, Mathf.Max(0f, rect.height - this.thickness) * 0.5f);
			int segmentCount = Mathf.Max(1, Mathf.CeilToInt(ArcSegmentCount * (toRatio - fromRatio)));
			for (int index = 0; index <= segmentCount; index++)
			{
				float ratio = Mathf.Lerp(fromRatio, toRatio, (float)index / segmentCount);
				float angle = (this.startAngle + this.sweepAngle * ratio) * Mathf.Deg2Rad;
				Vector2 point = center + new Vector2(Mathf.Cos(angle) * radius.x, Mathf.Sin(angle) * radius.y);
				if (index == 0)
				{
					path.Start(point);
				}
				else
				{
					path.AbsoluteLineTo(point);
				}
			}
			path.End();
		}
	}
}
