using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// A round gauge, the circular counterpart of <see cref="LinearGauge"/>: a background disc, the
	/// main value and an optional next value, each between 0 and 1.
	/// </summary>
	[global::UnityEngine.RequireComponent(typeof(UITransform))]
	[global::UnityEngine.ExecuteInEditMode]
	public class CircularGauge : UIWidget
	{
		[SerializeField]
		[global::UnityEngine.Range(0f, 1f)]
		private float mainValue;

		[SerializeField]
		[global::UnityEngine.Range(0f, 1f)]
		private float nextValue;

		[SerializeField]
		private bool hasNextValue;

		[SerializeField]
		private Color backgroundColor = Color.black;

		[SerializeField]
		private Color mainBarColor = Color.white;

		[SerializeField]
		private Color nextBarColor = Color.grey;

		private UIAtomId backgroundCircleId = UIAtomId.Invalid;

		private UIAtomId mainBarCircleId = UIAtomId.Invalid;

		private UIAtomId nextBarCircleId = UIAtomId.Invalid;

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
				this.mainValue = global::UnityEngine.Mathf.Clamp01(value);
				this.SetupAllAtoms();
			}
		}

		/// <summary>
		/// Whether the next value is drawn.
		/// </summary>
		public bool HasNextValue
		{
			get
			{
				return this.hasNextValue;
			}
			set
			{
				this.hasNextValue = value;
			}
		}

		/// <summary>
		/// The next value (what the main value will become), clamped between 0 and 1.
		/// </summary>
		public float NextValue
		{
			get
			{
				return this.nextValue;
			}
			set
			{
				this.nextValue = global::UnityEngine.Mathf.Clamp01(value);
				this.SetupAllAtoms();
			}
		}

		/// <summary>
		/// The colour of the background disc.
		/// </summary>
		public Color BackgroundColor
		{
			get
			{
				return this.backgroundColor;
			}
			set
			{
				this.backgroundColor = value;
				this.SetupAllAtoms();
			}
		}

		/// <summary>
		/// The colour of the main value.
		/// </summary>
		public Color MainBarColor
		{
			get
			{
				return this.mainBarColor;
			}
			set
			{
				this.mainBarColor = value;
				this.SetupAllAtoms();
			}
		}

		/// <summary>
		/// The colour of the next value.
		/// </summary>
		public Color NextBarColor
		{
			get
			{
				return this.nextBarColor;
			}
			set
			{
				this.nextBarColor = value;
				this.SetupAllAtoms();
			}
		}

		protected override void Load()
		{
			base.Load();
			this.SetupAllAtoms();
		}

		protected override void AllocateAtoms()
		{
			this.backgroundCircleId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			this.mainBarCircleId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			this.nextBarCircleId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
		}

		protected override void DeallocateAtoms()
		{
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref this.backgroundCircleId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref this.mainBarCircleId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref this.nextBarCircleId);
		}

		/// <summary>
		/// The background is drawn first, then the next value under the main value.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			drawer.Circle(ref this.backgroundCircleId);
			if (this.hasNextValue)
			{
				drawer.Circle(ref this.nextBarCircleId);
			}
			drawer.Circle(ref this.mainBarCircleId);
		}

		protected sealed override void OnTransformLocalRectChanged()
		{
			if (this.Loaded)
			{
				this.SetupAllAtoms();
			}
		}

		/// <summary>
		/// The discs of the values are centred and scaled by the square root of their value, so
		/// that their area follows the value.
		/// </summary>
		private void SetupAllAtoms()
		{
			if (!this.Loaded)
			{
				return;
			}
			Rect localRect = this.UITransform.LocalRect;
			this.SetupCircleAtom(ref this.backgroundCircleId, localRect, this.backgroundColor);
			this.SetupCircleAtom(ref this.nextBarCircleId, CircularGauge.ScaleRect(localRect, this.nextValue), this.nextBarColor);
			this.SetupCircleAtom(ref this.mainBarCircleId, CircularGauge.ScaleRect(localRect, this.mainValue), this.mainBarColor);
		}

		private void SetupCircleAtom(ref UIAtomId atomId, Rect position, Color color)
		{
			UIPrimitiveCircleData data = new UIPrimitiveCircleData
			{
				Color = color,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = position,
				StrokeWidth = -1f,
				TransformId = this.UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref atomId, ref data);
		}

		private static Rect ScaleRect(Rect rect, float value)
		{
			float scale = global::UnityEngine.Mathf.Sqrt(value);
			float width = rect.width * scale;
			float height = rect.height * scale;
			return new Rect(rect.center.x - width * 0.5f, rect.center.y - height * 0.5f, width, height);
		}
	}
}
