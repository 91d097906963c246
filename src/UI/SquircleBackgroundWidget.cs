/*
 * Draws a rounded panel as four squircle primitives: an outer border, a background fill, a
 * highlight layer and an inner border. Style values live in serialized fields. Color and gradient
 * setters rewrite only their own atom, while thickness, margin and corner-radius setters recompute
 * every nested rect and radius and then rewrite all four atoms. Atoms must be allocated before any
 * setup writes to them. Load, validation, visibility and rect changes rebuild the geometry, the
 * last three only once the widget is loaded. A static mutator table exposes each value to the
 * style system through getter and setter pairs.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;


namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Widget whose four atom ids are filled by AllocateAtoms and whose cached rects and radii are
	/// filled by ComputeRectsAndSetupAllAtoms; setup methods read those caches, so they reflect the
	/// last recompute.
	/// </summary>
	public class SquircleBackgroundWidget : UIWidget, IBackgroundWidget
	{
		public Color OuterBorderColor
		{
			get
			{
				return this.outerBorderColor;
			}
			set
			{
				this.outerBorderColor = value;
				// A color change does not move any geometry, so only the outer border atom is
				// rewritten.
				this.SetupOuterBorderAtom();
			}
		}

		public float OuterBorderThickness
		{
			get
			{
				return this.outerBorderThickness;
			}
			set
			{
				this.outerBorderThickness = value;
				// The outer border thickness insets the background rect and shrinks the background
				// radius, so every rect and all four atoms are rebuilt.
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		public float OuterBorderMargin
		{
			get
			{
				return this.outerBorderMargin;
			}
			set
			{
				this.outerBorderMargin = value;
				// The margin insets the outer border rect itself, and every other rect is derived
				// from it, so everything is recomputed.
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		public Color BorderColor
		{
			get
			{
				return this.borderColor;
			}
			set
			{
				this.borderColor = value;
				this.SetupBorderAtom();
			}
		}

		public UIGradient BorderGradient
		{
			get
			{
				return this.borderGradient.GetValue();
			}
			set
			{
				// Storing the gradient before the atom setup matters because SetupBorderAtom reads
				// it back through the getter to find its atom index; a null value leaves
				// GradientId at -1.
				this.borderGradient.SetValue(value);
				if (value != null)
				{
					value.InvalidateBufferContent();
				}
				this.SetupBorderAtom();
			}
		}

		public float BorderThickness
		{
			get
			{
				return this.borderThickness;
			}
			set
			{
				this.borderThickness = value;
				this.ComputeRectsAndSetupAllAtoms();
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
				this.SetupBackgroundAtom();
			}
		}

		public UIGradient BackgroundGradient
		{
			get
			{
				return this.backgroundGradient.GetValue();
			}
			set
			{
				// Here the new gradient is invalidated before it is stored, the reverse of the
				// border and highlight setters; either way the atom is written last.
				if (value != null)
				{
					value.InvalidateBufferContent();
				}
				this.backgroundGradient.SetValue(value);
				this.SetupBackgroundAtom();
			}
		}

		public Color HighlightColor
		{
			get
			{
				return this.highlightColor;
			}
			set
			{
				this.highlightColor = value;
				this.SetupHighlightAtom();
			}
		}

		public UIGradient HighlightGradient
		{
			get
			{
				return this.highlightGradient.GetValue();
			}
			set
			{
				this.highlightGradient.SetValue(value);
				if (value != null)
				{
					value.InvalidateBufferContent();
				}
				this.SetupHighlightAtom();
			}
		}

		public float CornerRadius
		{
			get
			{
				// Only the top-left radius is reported, so when the corners differ this value does
				// not describe the others.
				return this.cornerRadiusTopLeft;
			}
			set
			{
				// A negative value is ignored and leaves all four corners and the atoms unchanged;
				// a value of zero is accepted.
				if (value >= 0f)
				{
					this.cornerRadiusTopLeft = value;
					this.cornerRadiusTopRight = value;
					this.cornerRadiusBottomLeft = value;
					this.cornerRadiusBottomRight = value;
					this.ComputeRectsAndSetupAllAtoms();
				}
			}
		}

		/// <summary>
		/// Per-corner radii are private and reached through the Mutators table; unlike
		/// CornerRadius, none of these setters checks for negative values before recomputing.
		/// </summary>
		private float CornerRadiusTopLeft
		{
			get
			{
				return this.cornerRadiusTopLeft;
			}
			set
			{
				this.cornerRadiusTopLeft = value;
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		private float CornerRadiusTopRight
		{
			get
			{
				return this.cornerRadiusTopRight;
			}
			set
			{
				this.cornerRadiusTopRight = value;
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		private float CornerRadiusBottomLeft
		{
			get
			{
				return this.cornerRadiusBottomLeft;
			}
			set
			{
				this.cornerRadiusBottomLeft = value;
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		private float CornerRadiusBottomRight
		{
			get
			{
				return this.cornerRadiusBottomRight;
			}
			set
			{
				this.cornerRadiusBottomRight = value;
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		protected override void Render(UIPrimitiveDrawer drawer)
		{
			// The four squircles are submitted in this fixed order: outer border, background,
			// highlight, then border.
			drawer.Squircle(ref this.outerBorderSquircleAtomId);
			drawer.Squircle(ref this.backgroundSquircleAtomId);
			drawer.Squircle(ref this.highlightSquircleAtomId);
			drawer.Squircle(ref this.borderSquircleAtomId);
		}

		protected override void AllocateAtoms()
		{
			// Each layer gets its own atom slot; all four must exist before SetData is called on
			// them in the setup methods.
			this.outerBorderSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			this.borderSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			this.backgroundSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			this.highlightSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
		}

		protected override void DeallocateAtoms()
		{
			// Ids are passed by reference so the container can update the widget's stored id when
			// the slot is released.
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.outerBorderSquircleAtomId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.borderSquircleAtomId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.backgroundSquircleAtomId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.highlightSquircleAtomId);
		}

		protected override void Load()
		{
			base.Load();
			// Geometry depends on UITransform.LocalRect, so it is computed after the base load
			// rather than before.
			this.ComputeRectsAndSetupAllAtoms();
		}

		protected override void Unload()
		{
			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			// Before load the atoms may not be set up, so validation changes are skipped;
			// afterwards each assigned gradient's buffer is invalidated and the whole layout is
			// rebuilt.
			if (base.Loaded)
			{
				this.BorderGradient?.InvalidateBufferContent();
				this.HighlightGradient?.InvalidateBufferContent();
				this.BackgroundGradient?.InvalidateBufferContent();
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
			if (base.Loaded)
			{
				// A change in global visibility rebuilds all atoms, but only once the widget is
				// loaded.
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		protected sealed override void OnTransformLocalRectChanged()
		{
			// Every rect is derived from the local rect, so a resize must recompute all of them.
			if (base.Loaded)
			{
				this.ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Registers each mutator with the style receiver; gradient entries use the overload with
		/// only the widget type argument, while color and float entries also name the value type.
		/// </summary>
		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add<SquircleBackgroundWidget, Color>(SquircleBackgroundWidget.Mutators.OuterBorderColor);
			receiver.Add<SquircleBackgroundWidget, float>(SquircleBackgroundWidget.Mutators.OuterBorderThickness);
			receiver.Add<SquircleBackgroundWidget, Color>(SquircleBackgroundWidget.Mutators.BorderColor);
			receiver.Add<SquircleBackgroundWidget>(SquircleBackgroundWidget.Mutators.BorderGradient);
			receiver.Add<SquircleBackgroundWidget, float>(SquircleBackgroundWidget.Mutators.BorderThickness);
			receiver.Add<SquircleBackgroundWidget, float>(SquircleBackgroundWidget.Mutators.OuterBorderMargin);
			receiver.Add<SquircleBackgroundWidget, Color>(SquircleBackgroundWidget.Mutators.BackgroundColor);
			receiver.Add<SquircleBackgroundWidget>(SquircleBackgroundWidget.Mutators.BackgroundGradient);
			receiver.Add<SquircleBackgroundWidget, Color>(SquircleBackgroundWidget.Mutators.HighlightColor);
			receiver.Add<SquircleBackgroundWidget>(SquircleBackgroundWidget.Mutators.HighlightGradient);
			receiver.Add<SquircleBackgroundWidget, float>(SquircleBackgroundWidget.Mutators.CornerRadius);
			receiver.Add<SquircleBackgroundWidget, float>(SquircleBackgroundWidget.Mutators.CornerRadiusTopLeft);
			receiver.Add<SquircleBackgroundWidget, float>(SquircleBackgroundWidget.Mutators.CornerRadiusTopRight);
			receiver.Add<SquircleBackgroundWidget, float>(SquircleBackgroundWidget.Mutators.CornerRadiusBottomLeft);
			receiver.Add<SquircleBackgroundWidget, float>(SquircleBackgroundWidget.Mutators.CornerRadiusBottomRight);
		}

		/// <summary>
		/// Worked example: local rect x 0..100, all radii 10, margin 0, outer thickness 2, border
		/// thickness 1. The outer rect stays x 0..100 with radius 10. The background rect becomes x
		/// 2..98 with radius 10 - (2 - 0.5) = 8.5. The border copies rect x 2..98 and radius 8.5.
		/// </summary>
		private void ComputeRectsAndSetupAllAtoms()
		{
			Rect localRect = this.UITransform.LocalRect;
			Vector4 vector = new Vector4(this.cornerRadiusTopLeft, this.cornerRadiusTopRight, this.cornerRadiusBottomLeft, this.cornerRadiusBottomRight);
			this.outerBorderRect = localRect;
			this.outerBorderRect.xMin += this.outerBorderMargin;
			this.outerBorderRect.xMax -= this.outerBorderMargin;
			this.outerBorderRect.yMin += this.outerBorderMargin;
			this.outerBorderRect.yMax -= this.outerBorderMargin;
			// Corner radii shrink by the margin so the inset outline stays concentric; for example
			// radius 10 with margin 3 gives 7, and radius 1 with margin 3 gives -2, which the next
			// line clamps to 0.
			this.outerBorderCornerRadius = vector - Vector4.one * this.outerBorderMargin;
			this.outerBorderCornerRadius = Vector4.Max(Vector4.zero, this.outerBorderCornerRadius);
			this.backgroundRect = this.outerBorderRect;
			this.backgroundRect.xMin += this.outerBorderThickness;
			this.backgroundRect.xMax -= this.outerBorderThickness;
			this.backgroundRect.yMin += this.outerBorderThickness;
			this.backgroundRect.yMax -= this.outerBorderThickness;
			// The radius shrinks by the outer thickness minus half the border thickness, not by
			// the full inset. With thickness 2 and border 1 it drops by 1.5 while the rect moves
			// in by 2, and the result is clamped at zero.
			this.backgroundCornerRadius = this.outerBorderCornerRadius - (this.outerBorderThickness - this.borderThickness * 0.5f) * Vector4.one;
			this.backgroundCornerRadius = Vector4.Max(Vector4.zero, this.backgroundCornerRadius);
			// The border shares the background's rect and radius and differs only in the stroke
			// width and color it is given.
			this.borderRect = this.backgroundRect;
			this.borderCornerRadius = this.backgroundCornerRadius;
			this.SetupAllAtoms();
		}

		private void SetupAllAtoms()
		{
			this.SetupOuterBorderAtom();
			this.SetupBorderAtom();
			this.SetupBackgroundAtom();
			this.SetupHighlightAtom();
		}

		private void SetupOuterBorderAtom()
		{
			UIPrimitiveSquircleData value;
			value.Color = this.outerBorderColor;
			value.CornerRadiuses = this.outerBorderCornerRadius;
			// The outer border never takes a gradient or material overrides; -1 is the same value
			// the other layers fall back to when no gradient is set.
			value.GradientId = -1;
			value.MaterialPropertyOverridesId = -1;
			value.Position = this.outerBorderRect;
			// The outer border passes its thickness as the stroke width, while the background and
			// highlight pass -1 instead.
			value.StrokeWidth = this.outerBorderThickness;
			// Each atom points at the widget's transform matrix atom, so all four layers share the
			// widget's transform.
			value.TransformId = this.UITransform.MatrixAtomId.Index;
			value.TexTransform = AffineTransform2d.Identity;
			value.Texcoords = UITexture.White.Coordinates;
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.outerBorderSquircleAtomId, ref value);
		}

		private void SetupBorderAtom()
		{
			UIPrimitiveSquircleData value;
			value.Color = this.borderColor;
			value.CornerRadiuses = this.borderCornerRadius;
			// Uses the gradient's atom index when a gradient is assigned, and -1 otherwise.
			value.GradientId = (this.BorderGradient?.GetAtomId().Index ?? -1);
			value.MaterialPropertyOverridesId = -1;
			value.Position = this.borderRect;
			value.StrokeWidth = this.borderThickness;
			value.TransformId = this.UITransform.MatrixAtomId.Index;
			value.TexTransform = AffineTransform2d.Identity;
			value.Texcoords = UITexture.White.Coordinates;
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.borderSquircleAtomId, ref value);
		}

		private void SetupBackgroundAtom()
		{
			UIPrimitiveSquircleData value;
			value.Color = this.backgroundColor;
			value.CornerRadiuses = this.backgroundCornerRadius;
			value.GradientId = (this.BackgroundGradient?.GetAtomId().Index ?? -1);
			value.MaterialPropertyOverridesId = -1;
			value.Position = this.backgroundRect;
			value.StrokeWidth = -1f;
			value.TransformId = this.UITransform.MatrixAtomId.Index;
			value.TexTransform = AffineTransform2d.Identity;
			value.Texcoords = UITexture.White.Coordinates;
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.backgroundSquircleAtomId, ref value);
		}

		private void SetupHighlightAtom()
		{
			UIPrimitiveSquircleData value;
			value.Color = this.highlightColor;
			// The highlight uses the unreduced corner radii on the inset background rect. With the
			// earlier numbers it gets radius 10 on rect x 2..98, while the background uses 8.5.
			value.CornerRadiuses = new Vector4(this.cornerRadiusTopLeft, this.cornerRadiusTopRight, this.cornerRadiusBottomLeft, this.cornerRadiusBottomRight);
			value.GradientId = (this.HighlightGradient?.GetAtomId().Index ?? -1);
			value.MaterialPropertyOverridesId = -1;
			// The highlight shares the background rect, so it covers the same area inside the
			// outer border.
			value.Position = this.backgroundRect;
			value.StrokeWidth = -1f;
			value.TransformId = this.UITransform.MatrixAtomId.Index;
			value.TexTransform = AffineTransform2d.Identity;
			value.Texcoords = UITexture.White.Coordinates;
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.highlightSquircleAtomId, ref value);
		}

		[SerializeField]
		private Color outerBorderColor = new Color(0.039215688f, 0.078431375f, 0.11764706f, 0.29803923f);

		[SerializeField]
		private float outerBorderThickness = 2f;

		[SerializeField]
		private float outerBorderMargin;

		[SerializeField]
		private Color borderColor = new Color(1f, 0.8745098f, 0.58431375f, 1f);

		/// <summary>
		/// Gradient references may hold no gradient; the public getters then return null and the
		/// atoms use -1.
		/// </summary>
		[SerializeField]
		private UIGradient.Reference borderGradient;

		[SerializeField]
		private float borderThickness = 1f;

		[SerializeField]
		private Color backgroundColor = new Color(0.18431373f, 0.18431373f, 0.2509804f, 0.8509804f);

		[SerializeField]
		private UIGradient.Reference backgroundGradient;

		/// <summary>
		/// Defaults to clear, so the highlight layer is allocated and drawn but adds no color until
		/// one is set.
		/// </summary>
		[SerializeField]
		private Color highlightColor = Color.clear;

		[SerializeField]
		private UIGradient.Reference highlightGradient;

		/// <summary>
		/// The four corner defaults match each other, so CornerRadius reports a value that holds
		/// for every corner until one is changed on its own.
		/// </summary>
		[SerializeField]
		private float cornerRadiusTopLeft = 2f;

		[SerializeField]
		private float cornerRadiusTopRight = 2f;

		[SerializeField]
		private float cornerRadiusBottomLeft = 2f;

		[SerializeField]
		private float cornerRadiusBottomRight = 2f;

		/// <summary>
		/// Atom ids start invalid and become usable only after AllocateAtoms.
		/// </summary>
		private UIAtomId outerBorderSquircleAtomId = UIAtomId.Invalid;

		private UIAtomId borderSquircleAtomId = UIAtomId.Invalid;

		private UIAtomId backgroundSquircleAtomId = UIAtomId.Invalid;

		private UIAtomId highlightSquircleAtomId = UIAtomId.Invalid;

		/// <summary>
		/// Cached geometry written only by ComputeRectsAndSetupAllAtoms and read by the setup
		/// methods; a single-atom setter reuses whatever was last computed.
		/// </summary>
		private Rect outerBorderRect;

		private Rect borderRect;

		private Rect backgroundRect;

		/// <summary>
		/// Per-corner radii in the order top-left, top-right, bottom-left, bottom-right, matching
		/// the vector built from the four fields.
		/// </summary>
		private Vector4 outerBorderCornerRadius;

		private Vector4 backgroundCornerRadius;

		private Vector4 borderCornerRadius;

		/// <summary>
		/// Each entry pairs a style identifier with a getter and a setter. Setters go through the
		/// widget's properties so the atoms are rebuilt. Getters read the fields directly for
		/// colors and floats, and the properties for gradients and radii.
		/// </summary>
		private static class Mutators
		{
			public static readonly MutatorSet<SquircleBackgroundWidget, Color> OuterBorderColor = new MutatorSet<SquircleBackgroundWidget, Color>(StyleItemIdentifiers.OuterBorderColor, (SquircleBackgroundWidget t) => t.outerBorderColor, delegate(SquircleBackgroundWidget t, Color v)
			{
				t.OuterBorderColor = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, float> OuterBorderThickness = new MutatorSet<SquircleBackgroundWidget, float>(StyleItemIdentifiers.OuterBorderThickness, (SquircleBackgroundWidget t) => t.outerBorderThickness, delegate(SquircleBackgroundWidget t, float v)
			{
				t.OuterBorderThickness = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, Color> BorderColor = new MutatorSet<SquircleBackgroundWidget, Color>(StyleItemIdentifiers.BorderColor, (SquircleBackgroundWidget t) => t.borderColor, delegate(SquircleBackgroundWidget t, Color v)
			{
				t.BorderColor = v;
			});

			/// <summary>
			/// Reads through the property so the style system sees the resolved gradient rather
			/// than the serialized reference.
			/// </summary>
			public static readonly MutatorSet<SquircleBackgroundWidget, UIGradient> BorderGradient = new MutatorSet<SquircleBackgroundWidget, UIGradient>(StyleItemIdentifiers.BorderGradient, (SquircleBackgroundWidget t) => t.BorderGradient, delegate(SquircleBackgroundWidget t, UIGradient v)
			{
				t.BorderGradient = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, float> BorderThickness = new MutatorSet<SquircleBackgroundWidget, float>(StyleItemIdentifiers.BorderThickness, (SquircleBackgroundWidget t) => t.borderThickness, delegate(SquircleBackgroundWidget t, float v)
			{
				t.BorderThickness = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, float> OuterBorderMargin = new MutatorSet<SquircleBackgroundWidget, float>(StyleItemIdentifiers.OuterBorderMargin, (SquircleBackgroundWidget t) => t.outerBorderMargin, delegate(SquircleBackgroundWidget t, float v)
			{
				t.OuterBorderMargin = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, Color> BackgroundColor = new MutatorSet<SquircleBackgroundWidget, Color>(StyleItemIdentifiers.BackgroundColor, (SquircleBackgroundWidget t) => t.backgroundColor, delegate(SquircleBackgroundWidget t, Color v)
			{
				t.BackgroundColor = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, UIGradient> BackgroundGradient = new MutatorSet<SquircleBackgroundWidget, UIGradient>(StyleItemIdentifiers.BackgroundGradient, (SquircleBackgroundWidget t) => t.BackgroundGradient, delegate(SquircleBackgroundWidget t, UIGradient v)
			{
				t.BackgroundGradient = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, Color> HighlightColor = new MutatorSet<SquircleBackgroundWidget, Color>(StyleItemIdentifiers.HighlightColor, (SquircleBackgroundWidget t) => t.highlightColor, delegate(SquircleBackgroundWidget t, Color v)
			{
				t.HighlightColor = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, UIGradient> HighlightGradient = new MutatorSet<SquircleBackgroundWidget, UIGradient>(StyleItemIdentifiers.HighlightGradient, (SquircleBackgroundWidget t) => t.HighlightGradient, delegate(SquircleBackgroundWidget t, UIGradient v)
			{
				t.HighlightGradient = v;
			});

			/// <summary>
			/// Reading this style value returns the top-left radius, and writing it goes through
			/// the setter that ignores negative values.
			/// </summary>
			public static readonly MutatorSet<SquircleBackgroundWidget, float> CornerRadius = new MutatorSet<SquircleBackgroundWidget, float>(StyleItemIdentifiers.CornerRadius, (SquircleBackgroundWidget t) => t.CornerRadius, delegate(SquircleBackgroundWidget t, float v)
			{
				t.CornerRadius = v;
			});

			/// <summary>
			/// The per-corner entries use identifiers from ItemIdentifiers rather than
			/// StyleItemIdentifiers, and route through the private corner properties.
			/// </summary>
			public static readonly MutatorSet<SquircleBackgroundWidget, float> CornerRadiusTopLeft = new MutatorSet<SquircleBackgroundWidget, float>(ItemIdentifiers.TopLeftCornerRadius, (SquircleBackgroundWidget t) => t.CornerRadiusTopLeft, delegate(SquircleBackgroundWidget t, float v)
			{
				t.CornerRadiusTopLeft = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, float> CornerRadiusTopRight = new MutatorSet<SquircleBackgroundWidget, float>(ItemIdentifiers.TopRightCornerRadius, (SquircleBackgroundWidget t) => t.CornerRadiusTopRight, delegate(SquircleBackgroundWidget t, float v)
			{
				t.CornerRadiusTopRight = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, float> CornerRadiusBottomLeft = new MutatorSet<SquircleBackgroundWidget, float>(ItemIdentifiers.BottomLeftCornerRadius, (SquircleBackgroundWidget t) => t.CornerRadiusBottomLeft, delegate(SquircleBackgroundWidget t, float v)
			{
				t.CornerRadiusBottomLeft = v;
			});

			public static readonly MutatorSet<SquircleBackgroundWidget, float> CornerRadiusBottomRight = new MutatorSet<SquircleBackgroundWidget, float>(ItemIdentifiers.BottomRightCornerRadius, (SquircleBackgroundWidget t) => t.CornerRadiusBottomRight, delegate(SquircleBackgroundWidget t, float v)
			{
				t.CornerRadiusBottomRight = v;
			});
		}
	}
}
