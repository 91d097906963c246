/*
 * Draws a round background from four circle atoms layered as an outer ring, a body, a highlight
 * over the body and an inner ring. Geometry is computed once into three cached rects from the
 * transform's local rect, the margins and the outer thickness. Every atom is rebuilt from those
 * rects and the current style fields. Style values reach the widget through mutators that call the
 * public setters, so a style change re-uploads atom data just as a direct assignment does. Colour
 * and gradient setters rebuild one atom, while thickness and margin setters recompute the rects
 * and rebuild all four.
 */
using Cyrotor;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Styles.Scene;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class RoundBackgroundWidget : UIWidget, IBackgroundWidget
	{
		/// <summary>
		/// Each mutator pairs a style identifier with a getter and a setter, and the setter goes
		/// through the property so the atoms are refreshed. Colour and float getters read the
		/// backing field, but gradient getters read the property, which resolves the stored
		/// reference.
		/// </summary>
		private static class Mutators
		{
			public static readonly MutatorSet<RoundBackgroundWidget, Color> OuterBorderColor = new MutatorSet<RoundBackgroundWidget, Color>(StyleItemIdentifiers.OuterBorderColor, (RoundBackgroundWidget t) => t.outerBorderColor, delegate(RoundBackgroundWidget t, Color v)
			{
				t.OuterBorderColor = v;
			});

			public static readonly MutatorSet<RoundBackgroundWidget, UIGradient> OuterBorderGradient = new MutatorSet<RoundBackgroundWidget, UIGradient>(StyleItemIdentifiers.OuterBorderGradient, (RoundBackgroundWidget t) => t.OuterBorderGradient, delegate(RoundBackgroundWidget t, UIGradient v)
			{
				t.OuterBorderGradient = v;
			});

			public static readonly MutatorSet<RoundBackgroundWidget, float> OuterBorderThickness = new MutatorSet<RoundBackgroundWidget, float>(StyleItemIdentifiers.OuterBorderThickness, (RoundBackgroundWidget t) => t.outerBorderThickness, delegate(RoundBackgroundWidget t, float v)
			{
				t.OuterBorderThickness = v;
			});

			public static readonly MutatorSet<RoundBackgroundWidget, Color> BorderColor = new MutatorSet<RoundBackgroundWidget, Color>(StyleItemIdentifiers.BorderColor, (RoundBackgroundWidget t) => t.borderColor, delegate(RoundBackgroundWidget t, Color v)
			{
				t.BorderColor = v;
			});

			public static readonly MutatorSet<RoundBackgroundWidget, UIGradient> BorderGradient = new MutatorSet<RoundBackgroundWidget, UIGradient>(StyleItemIdentifiers.BorderGradient, (RoundBackgroundWidget t) => t.BorderGradient, delegate(RoundBackgroundWidget t, UIGradient v)
			{
				t.BorderGradient = v;
			});

			public static readonly MutatorSet<RoundBackgroundWidget, float> BorderThickness = new MutatorSet<RoundBackgroundWidget, float>(StyleItemIdentifiers.BorderThickness, (RoundBackgroundWidget t) => t.borderThickness, delegate(RoundBackgroundWidget t, float v)
			{
				t.BorderThickness = v;
			});

			public static readonly MutatorSet<RoundBackgroundWidget, float> BorderMargin = new MutatorSet<RoundBackgroundWidget, float>(StyleItemIdentifiers.BorderMargin, (RoundBackgroundWidget t) => t.borderMargin, delegate(RoundBackgroundWidget t, float v)
			{
				t.BorderMargin = v;
			});

			/// <summary>
			/// Registered for styling even though the BorderMargin property itself is private to
			/// the widget.
			/// </summary>
			public static readonly MutatorSet<RoundBackgroundWidget, float> OuterBorderMargin = new MutatorSet<RoundBackgroundWidget, float>(StyleItemIdentifiers.OuterBorderMargin, (RoundBackgroundWidget t) => t.outerBorderMargin, delegate(RoundBackgroundWidget t, float v)
			{
				t.OuterBorderMargin = v;
			});

			public static readonly MutatorSet<RoundBackgroundWidget, Color> BackgroundColor = new MutatorSet<RoundBackgroundWidget, Color>(StyleItemIdentifiers.BackgroundColor, (RoundBackgroundWidget t) => t.backgroundColor, delegate(RoundBackgroundWidget t, Color v)
			{
				t.BackgroundColor = v;
			});

			public static readonly MutatorSet<RoundBackgroundWidget, UIGradient> BackgroundGradient = new MutatorSet<RoundBackgroundWidget, UIGradient>(StyleItemIdentifiers.BackgroundGradient, (RoundBackgroundWidget t) => t.BackgroundGradient, delegate(RoundBackgroundWidget t, UIGradient v)
			{
				t.BackgroundGradient = v;
			});

			public static readonly MutatorSet<RoundBackgroundWidget, Color> HighlightColor = new MutatorSet<RoundBackgroundWidget, Color>(StyleItemIdentifiers.HighlightColor, (RoundBackgroundWidget t) => t.highlightColor, delegate(RoundBackgroundWidget t, Color v)
			{
				t.HighlightColor = v;
			});

			public static readonly MutatorSet<RoundBackgroundWidget, UIGradient> HighlightGradient = new MutatorSet<RoundBackgroundWidget, UIGradient>(StyleItemIdentifiers.HighlightGradient, (RoundBackgroundWidget t) => t.HighlightGradient, delegate(RoundBackgroundWidget t, UIGradient v)
			{
				t.HighlightGradient = v;
			});
		}

		[SerializeField]
		private Color outerBorderColor = new Color(0.039215688f, 0.078431375f, 0.11764706f, 0.29803923f);

		[SerializeField]
		private UIGradient.Reference outerBorderGradient;

		[SerializeField]
		private float outerBorderThickness = 2f;

		[SerializeField]
		private float outerBorderMargin;

		[SerializeField]
		private Color borderColor = new Color(1f, 0.8745098f, 0.58431375f, 1f);

		[SerializeField]
		private UIGradient.Reference borderGradient;

		[SerializeField]
		private float borderThickness = 1f;

		[SerializeField]
		private float borderMargin;

		[SerializeField]
		private Color backgroundColor = new Color(0.18431373f, 0.18431373f, 0.2509804f, 0.8509804f);

		[SerializeField]
		private UIGradient.Reference backgroundGradient;

		[SerializeField]
		private Color highlightColor = Color.clear;

		[SerializeField]
		private UIGradient.Reference highlightGradient;

		/// <summary>
		/// Ids start as Invalid and are filled only in AllocateAtoms; Render and the Setup methods
		/// pass them by ref to the shared atom container.
		/// </summary>
		private UIAtomId outerBorderCircleAtomId = UIAtomId.Invalid;

		private UIAtomId borderCircleAtomId = UIAtomId.Invalid;

		private UIAtomId backgroundCircleAtomId = UIAtomId.Invalid;

		private UIAtomId highlightCircleAtomId = UIAtomId.Invalid;

		/// <summary>
		/// Cached by ComputeRectsAndSetupAllAtoms so that colour-only changes can rebuild a single
		/// atom without recomputing layout.
		/// </summary>
		private Rect outerBorderRect;

		/// <summary>
		/// Always set equal to backgroundRect, so the inner ring's circle shares the body's bounds.
		/// </summary>
		private Rect borderRect;

		private Rect backgroundRect;

		public Color OuterBorderColor
		{
			get
			{
				return outerBorderColor;
			}
			set
			{
				outerBorderColor = value;
				SetupOuterBorderAtom();
			}
		}

		/// <summary>
		/// The gradient is stored through a UIGradient.Reference; the getter resolves it and may
		/// yield null, which the Setup methods map to gradient id -1.
		/// </summary>
		public UIGradient OuterBorderGradient
		{
			get
			{
				return outerBorderGradient.GetValue();
			}
			set
			{
				outerBorderGradient.SetValue(value);
				// The new gradient's buffer is invalidated so its content is regenerated; the old
				// gradient is left untouched.
				value?.InvalidateBufferContent();
				SetupOuterBorderAtom();
			}
		}

		/// <summary>
		/// Thickness feeds backgroundRect's inset, so the whole layout is recomputed rather than
		/// only this atom.
		/// </summary>
		public float OuterBorderThickness
		{
			get
			{
				return outerBorderThickness;
			}
			set
			{
				outerBorderThickness = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		public float OuterBorderMargin
		{
			get
			{
				return outerBorderMargin;
			}
			set
			{
				outerBorderMargin = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		public Color BorderColor
		{
			get
			{
				return borderColor;
			}
			set
			{
				borderColor = value;
				SetupBorderAtom();
			}
		}

		public UIGradient BorderGradient
		{
			get
			{
				return borderGradient.GetValue();
			}
			set
			{
				borderGradient.SetValue(value);
				value?.InvalidateBufferContent();
				SetupBorderAtom();
			}
		}

		/// <summary>
		/// BorderThickness is not part of any rect inset. Its setter still rebuilds all atoms,
		/// which also refreshes the border stroke width.
		/// </summary>
		public float BorderThickness
		{
			get
			{
				return borderThickness;
			}
			set
			{
				borderThickness = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		public Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
				SetupBackgroundAtom();
			}
		}

		public UIGradient BackgroundGradient
		{
			get
			{
				return backgroundGradient.GetValue();
			}
			set
			{
				// Here invalidation happens before the reference is stored, the reverse of the
				// other gradient setters.
				value?.InvalidateBufferContent();
				backgroundGradient.SetValue(value);
				SetupBackgroundAtom();
			}
		}

		public Color HighlightColor
		{
			get
			{
				return highlightColor;
			}
			set
			{
				highlightColor = value;
				SetupHighlightAtom();
			}
		}

		public UIGradient HighlightGradient
		{
			get
			{
				return highlightGradient.GetValue();
			}
			set
			{
				highlightGradient.SetValue(value);
				value?.InvalidateBufferContent();
				SetupHighlightAtom();
			}
		}

		private float BorderMargin
		{
			get
			{
				return borderMargin;
			}
			set
			{
				borderMargin = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Draw order sets layering: the outer ring is at the back, the highlight sits over the
		/// body, and the inner ring is drawn last so it stays visible over both.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			drawer.Circle(ref outerBorderCircleAtomId);
			drawer.Circle(ref backgroundCircleAtomId);
			drawer.Circle(ref highlightCircleAtomId);
			drawer.Circle(ref borderCircleAtomId);
		}

		protected override void AllocateAtoms()
		{
			// Allocates one circle atom per layer. It must run before the Setup methods write data
			// into these ids.
			outerBorderCircleAtomId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			borderCircleAtomId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			backgroundCircleAtomId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			highlightCircleAtomId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
		}

		protected override void DeallocateAtoms()
		{
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref outerBorderCircleAtomId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref borderCircleAtomId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref backgroundCircleAtomId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref highlightCircleAtomId);
		}

		/// <summary>
		/// The atoms get their first data here, after base.Load, because the rects depend on the
		/// transform's local rect.
		/// </summary>
		protected override void Load()
		{
			base.Load();
			ComputeRectsAndSetupAllAtoms();
		}

		protected override void Unload()
		{
			base.Unload();
		}

		/// <summary>
		/// Guarded by Loaded so that inspector edits only touch atoms that exist. Three gradients
		/// are invalidated before the layout and every atom are rebuilt.
		/// </summary>
		protected override void OnValidate()
		{
			base.OnValidate();
			if (base.Loaded)
			{
				BorderGradient?.InvalidateBufferContent();
				HighlightGradient?.InvalidateBufferContent();
				BackgroundGradient?.InvalidateBufferContent();
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// A change in global visibility rebuilds every atom from the current transform state.
		/// </summary>
		protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
			if (base.Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Sealed so subclasses cannot skip the rect recomputation. Without it, the atoms would
		/// keep the old bounds after a resize.
		/// </summary>
		protected sealed override void OnTransformLocalRectChanged()
		{
			if (base.Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Registers every style property the widget exposes, passing the float and Color mutators
		/// with explicit value types.
		/// </summary>
		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add<RoundBackgroundWidget, Color>(Mutators.OuterBorderColor);
			receiver.Add<RoundBackgroundWidget>(Mutators.OuterBorderGradient);
			receiver.Add<RoundBackgroundWidget, float>(Mutators.OuterBorderThickness);
			receiver.Add<RoundBackgroundWidget, Color>(Mutators.BorderColor);
			receiver.Add<RoundBackgroundWidget>(Mutators.BorderGradient);
			receiver.Add<RoundBackgroundWidget, float>(Mutators.BorderThickness);
			receiver.Add<RoundBackgroundWidget, float>(Mutators.BorderMargin);
			receiver.Add<RoundBackgroundWidget, float>(Mutators.OuterBorderMargin);
			receiver.Add<RoundBackgroundWidget, Color>(Mutators.BackgroundColor);
			receiver.Add<RoundBackgroundWidget>(Mutators.BackgroundGradient);
			receiver.Add<RoundBackgroundWidget, Color>(Mutators.HighlightColor);
			receiver.Add<RoundBackgroundWidget>(Mutators.HighlightGradient);
		}

		/// <summary>
		/// Worked example: a local rect from (0,0) to (100,100) with outerBorderMargin 3,
		/// outerBorderThickness 2 and borderMargin 1. The outer rect becomes (3,3)-(97,97). The
		/// body is then inset by 2+1 per side, giving (6,6)-(94,94), 88 units across. Margins or
		/// thicknesses that exceed half the rect size would invert the rects, and nothing here
		/// clamps them.
		/// </summary>
		private void ComputeRectsAndSetupAllAtoms()
		{
			outerBorderRect = base.UITransform.LocalRect;
			outerBorderRect.xMin += outerBorderMargin;
			outerBorderRect.xMax -= outerBorderMargin;
			outerBorderRect.yMin += outerBorderMargin;
			outerBorderRect.yMax -= outerBorderMargin;
			backgroundRect = outerBorderRect;
			backgroundRect.xMin += outerBorderThickness + borderMargin;
			backgroundRect.xMax -= outerBorderThickness + borderMargin;
			backgroundRect.yMin += outerBorderThickness + borderMargin;
			backgroundRect.yMax -= outerBorderThickness + borderMargin;
			// The inner ring is not inset by its own thickness. It takes the body's bounds
			// directly.
			borderRect = backgroundRect;
			SetupAllAtoms();
		}

		/// <summary>
		/// Called after the rects change, because every atom reads from them.
		/// </summary>
		private void SetupAllAtoms()
		{
			SetupOuterBorderAtom();
			SetupBorderAtom();
			SetupBackgroundAtom();
			SetupHighlightAtom();
		}

		private void SetupOuterBorderAtom()
		{
			UIPrimitiveCircleData data = default(UIPrimitiveCircleData);
			data.Color = outerBorderColor;
			// -1 marks the absence of a gradient. Otherwise the gradient's own atom index is used.
			data.GradientId = OuterBorderGradient?.GetAtomId().Index ?? (-1);
			data.MaterialPropertyOverridesId = -1;
			data.Position = outerBorderRect;
			// The outer ring is stroked with its thickness, unlike the body and highlight, which
			// pass -1 below.
			data.StrokeWidth = outerBorderThickness;
			// The matrix atom index is read afresh on each setup, so the circle follows the
			// transform's current matrix atom.
			data.TransformId = base.UITransform.MatrixAtomId.Index;
			data.TexTransform = AffineTransform2d.Identity;
			// Every layer samples the white texture's coordinates with an identity texture
			// transform, leaving the colour and gradient to set the appearance.
			data.Texcoords = UITexture.White.Coordinates;
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref outerBorderCircleAtomId, ref data);
		}

		private void SetupBorderAtom()
		{
			UIPrimitiveCircleData data = default(UIPrimitiveCircleData);
			data.Color = borderColor;
			data.GradientId = BorderGradient?.GetAtomId().Index ?? (-1);
			data.MaterialPropertyOverridesId = -1;
			data.Position = borderRect;
			data.StrokeWidth = borderThickness;
			data.TransformId = base.UITransform.MatrixAtomId.Index;
			data.TexTransform = AffineTransform2d.Identity;
			data.Texcoords = UITexture.White.Coordinates;
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref borderCircleAtomId, ref data);
		}

		private void SetupBackgroundAtom()
		{
			UIPrimitiveCircleData data = default(UIPrimitiveCircleData);
			data.Color = backgroundColor;
			data.GradientId = BackgroundGradient?.GetAtomId().Index ?? (-1);
			data.MaterialPropertyOverridesId = -1;
			data.Position = backgroundRect;
			// The body passes -1 as stroke width instead of a thickness, as does the highlight.
			data.StrokeWidth = -1f;
			data.TransformId = base.UITransform.MatrixAtomId.Index;
			data.TexTransform = AffineTransform2d.Identity;
			data.Texcoords = UITexture.White.Coordinates;
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref backgroundCircleAtomId, ref data);
		}

		/// <summary>
		/// The highlight uses the same rect and stroke setting as the body and is drawn right after
		/// it. It shows only when highlightColor, clear by default, or a gradient makes it visible.
		/// </summary>
		private void SetupHighlightAtom()
		{
			UIPrimitiveCircleData data = default(UIPrimitiveCircleData);
			data.Color = highlightColor;
			data.GradientId = HighlightGradient?.GetAtomId().Index ?? (-1);
			data.MaterialPropertyOverridesId = -1;
			data.Position = backgroundRect;
			data.StrokeWidth = -1f;
			data.TransformId = base.UITransform.MatrixAtomId.Index;
			data.TexTransform = AffineTransform2d.Identity;
			data.Texcoords = UITexture.White.Coordinates;
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref highlightCircleAtomId, ref data);
		}
	}
}
