/*
 * Draws a round blip as five stacked circle primitives: a dark outer ring, a filled background, a
 * bordered ring, a highlight fill and an inner content fill. Style values live in serialized
 * fields. Property setters, style mutators, Load, OnValidate and the transform callbacks all lead
 * into ComputeRectsAndSetupAllAtoms or into one Setup*Atom method, which writes circle data into
 * atoms reserved by AllocateAtoms. Each layer's rect is the rect outside it, inset by one
 * thickness or margin. Apart from Load, every caller checks Loaded before touching atoms, so
 * setters only store values until the widget is loaded.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Styles.Scene;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class BlipWidget : UIWidget
	{
		/// <summary>
		/// Each mutator binds a style item identifier to a getter and a setter for one property.
		/// Colours and floats are read straight from the field, while gradients are read through
		/// their property because they are stored in a reference wrapper. Writes go through the
		/// property so that a loaded widget rebuilds its atoms.
		/// </summary>
		private static class Mutators
		{
			public static readonly MutatorSet<BlipWidget, Color> OuterBorderColor = new MutatorSet<BlipWidget, Color>(StyleItemIdentifiers.OuterBorderColor, (BlipWidget t) => t.outerBorderColor, delegate(BlipWidget t, Color v)
			{
				t.OuterBorderColor = v;
			});

			public static readonly MutatorSet<BlipWidget, float> OuterBorderThickness = new MutatorSet<BlipWidget, float>(StyleItemIdentifiers.OuterBorderThickness, (BlipWidget t) => t.outerBorderThickness, delegate(BlipWidget t, float v)
			{
				t.OuterBorderThickness = v;
			});

			public static readonly MutatorSet<BlipWidget, Color> BorderColor = new MutatorSet<BlipWidget, Color>(StyleItemIdentifiers.BorderColor, (BlipWidget t) => t.borderColor, delegate(BlipWidget t, Color v)
			{
				t.BorderColor = v;
			});

			public static readonly MutatorSet<BlipWidget, UIGradient> BorderGradient = new MutatorSet<BlipWidget, UIGradient>(StyleItemIdentifiers.BorderGradient, (BlipWidget t) => t.BorderGradient, delegate(BlipWidget t, UIGradient v)
			{
				t.BorderGradient = v;
			});

			public static readonly MutatorSet<BlipWidget, float> BorderThickness = new MutatorSet<BlipWidget, float>(StyleItemIdentifiers.BorderThickness, (BlipWidget t) => t.borderThickness, delegate(BlipWidget t, float v)
			{
				t.BorderThickness = v;
			});

			public static readonly MutatorSet<BlipWidget, Color> BackgroundColor = new MutatorSet<BlipWidget, Color>(StyleItemIdentifiers.BackgroundColor, (BlipWidget t) => t.backgroundColor, delegate(BlipWidget t, Color v)
			{
				t.BackgroundColor = v;
			});

			public static readonly MutatorSet<BlipWidget, Color> BackgroundHighlightColor = new MutatorSet<BlipWidget, Color>(StyleItemIdentifiers.BackgroundHighlightColor, (BlipWidget t) => t.backgroundHighlightColor, delegate(BlipWidget t, Color v)
			{
				t.BackgroundHighlightColor = v;
			});

			public static readonly MutatorSet<BlipWidget, UIGradient> BackgroundHighlightGradient = new MutatorSet<BlipWidget, UIGradient>(StyleItemIdentifiers.BackgroundHighlightGradient, (BlipWidget t) => t.BackgroundHighlightGradient, delegate(BlipWidget t, UIGradient v)
			{
				t.BackgroundHighlightGradient = v;
			});

			public static readonly MutatorSet<BlipWidget, Color> ContentColor = new MutatorSet<BlipWidget, Color>(StyleItemIdentifiers.ContentColor, (BlipWidget t) => t.contentColor, delegate(BlipWidget t, Color v)
			{
				t.ContentColor = v;
			});

			public static readonly MutatorSet<BlipWidget, UIGradient> ContentGradient = new MutatorSet<BlipWidget, UIGradient>(StyleItemIdentifiers.ContentGradient, (BlipWidget t) => t.ContentGradient, delegate(BlipWidget t, UIGradient v)
			{
				t.ContentGradient = v;
			});

			public static readonly MutatorSet<BlipWidget, float> ContentMargin = new MutatorSet<BlipWidget, float>(StyleItemIdentifiers.ContentMargin, (BlipWidget t) => t.contentMargin, delegate(BlipWidget t, float v)
			{
				t.ContentMargin = v;
			});
		}

		/// <summary>
		/// The defaults produce a dark ring 2 units thick, a white 1-unit border and a 4-unit gap
		/// between the highlight and the content.
		/// </summary>
		[SerializeField]
		private Color outerBorderColor = new Color(10f / 255f, 20f / 255f, 30f / 255f);

		[SerializeField]
		private float outerBorderThickness = 2f;

		[SerializeField]
		private Color borderColor = Color.white;

		[SerializeField]
		private float borderThickness = 1f;

		[SerializeField]
		private Color backgroundColor = new Color(32f / 255f, 51f / 255f, 80f / 255f);

		[SerializeField]
		private Color backgroundHighlightColor = Color.white;

		[SerializeField]
		private Color contentColor = Color.white;

		[SerializeField]
		private float contentMargin = 4f;

		/// <summary>
		/// These stay Invalid until AllocateAtoms fills them in, and DeallocateAtoms hands them
		/// back by ref.
		/// </summary>
		private UIAtomId darkOutlineId = UIAtomId.Invalid;

		private UIAtomId goldOutlineId = UIAtomId.Invalid;

		private UIAtomId backgroundId = UIAtomId.Invalid;

		private UIAtomId backgroundHighlightId = UIAtomId.Invalid;

		private UIAtomId contentId = UIAtomId.Invalid;

		[SerializeField]
		private UIGradient.Reference borderGradient;

		/// <summary>
		/// This and the three rects below are recomputed together in ComputeRectsAndSetupAllAtoms
		/// and only read by the Setup*Atom methods.
		/// </summary>
		private Rect darkOutlineRect;

		private Rect backgroundRect;

		[SerializeField]
		private UIGradient.Reference backgroundHighlightGradient;

		private Rect backgroundHighlightRect;

		[SerializeField]
		private UIGradient.Reference contentGradient;

		private Rect contentRect;

		/// <summary>
		/// Changing a colour rebuilds just the atom that uses it, because colours do not affect any
		/// rect.
		/// </summary>
		private Color OuterBorderColor
		{
			get
			{
				return outerBorderColor;
			}
			set
			{
				outerBorderColor = value;
				if (base.Loaded)
				{
					SetupDarkOutlineAtom();
				}
			}
		}

		/// <summary>
		/// A thickness or margin change shifts every rect inside it, so the whole chain is
		/// recomputed rather than one atom.
		/// </summary>
		private float OuterBorderThickness
		{
			get
			{
				return outerBorderThickness;
			}
			set
			{
				outerBorderThickness = value;
				if (base.Loaded)
				{
					ComputeRectsAndSetupAllAtoms();
				}
			}
		}

		private Color BorderColor
		{
			get
			{
				return borderColor;
			}
			set
			{
				borderColor = value;
				if (base.Loaded)
				{
					SetupGoldOutlineAtom();
				}
			}
		}

		/// <summary>
		/// The getter returns null when no gradient is set, and the Setup methods then fall back to
		/// GradientId -1.
		/// </summary>
		private UIGradient BorderGradient
		{
			get
			{
				return borderGradient.GetValue();
			}
			set
			{
				// A new gradient's buffer content is invalidated before it is stored, and a null
				// value skips this step.
				value?.InvalidateBufferContent();
				borderGradient.SetValue(value);
				if (base.Loaded)
				{
					SetupGoldOutlineAtom();
				}
			}
		}

		private float BorderThickness
		{
			get
			{
				return borderThickness;
			}
			set
			{
				borderThickness = value;
				if (base.Loaded)
				{
					ComputeRectsAndSetupAllAtoms();
				}
			}
		}

		private Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				backgroundColor = value;
				if (base.Loaded)
				{
					SetupBackgroundAtom();
				}
			}
		}

		private Color BackgroundHighlightColor
		{
			get
			{
				return backgroundHighlightColor;
			}
			set
			{
				backgroundHighlightColor = value;
				if (base.Loaded)
				{
					SetupBackgroundHighlightAtom();
				}
			}
		}

		private UIGradient BackgroundHighlightGradient
		{
			get
			{
				return backgroundHighlightGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				backgroundHighlightGradient.SetValue(value);
				if (base.Loaded)
				{
					SetupBackgroundHighlightAtom();
				}
			}
		}

		private Color ContentColor
		{
			get
			{
				return contentColor;
			}
			set
			{
				contentColor = value;
				if (base.Loaded)
				{
					SetupContentAtom();
				}
			}
		}

		private UIGradient ContentGradient
		{
			get
			{
				return contentGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				contentGradient.SetValue(value);
				if (base.Loaded)
				{
					SetupContentAtom();
				}
			}
		}

		private float ContentMargin
		{
			get
			{
				return contentMargin;
			}
			set
			{
				contentMargin = value;
				if (base.Loaded)
				{
					ComputeRectsAndSetupAllAtoms();
				}
			}
		}

		/// <summary>
		/// Draw order sets the stacking. The background covers the dark ring's inner area, the gold
		/// ring is drawn over the background's edge, and the highlight and content go on top.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			if (base.Loaded)
			{
				drawer.Circle(ref darkOutlineId);
				drawer.Circle(ref backgroundId);
				drawer.Circle(ref goldOutlineId);
				drawer.Circle(ref backgroundHighlightId);
				drawer.Circle(ref contentId);
			}
		}

		/// <summary>
		/// The base atoms are reserved first and released last in DeallocateAtoms, so the two
		/// methods nest in reverse order.
		/// </summary>
		protected override void AllocateAtoms()
		{
			base.AllocateAtoms();
			darkOutlineId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			goldOutlineId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			backgroundId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			backgroundHighlightId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			contentId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
		}

		protected override void DeallocateAtoms()
		{
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref darkOutlineId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref goldOutlineId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref backgroundId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref backgroundHighlightId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref contentId);
			base.DeallocateAtoms();
		}

		/// <summary>
		/// Rects depend on the transform's local rect and on all thickness values, so they are
		/// computed once here before any atom is drawn.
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
		/// After edits, all three gradients are marked stale and every rect and atom is rebuilt,
		/// because any serialized field may have changed.
		/// </summary>
		protected override void OnValidate()
		{
			base.OnValidate();
			if (base.Loaded)
			{
				BorderGradient?.InvalidateBufferContent();
				BackgroundHighlightGradient?.InvalidateBufferContent();
				ContentGradient?.InvalidateBufferContent();
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Sealed so that derived widgets cannot skip the rect recomputation when the widget is
		/// resized.
		/// </summary>
		protected sealed override void OnTransformLocalRectChanged()
		{
			if (base.Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
			if (base.Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Registers all eleven mutators from the Mutators class with the style system. The
		/// registration order has no effect on the drawing.
		/// </summary>
		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add<BlipWidget, Color>(Mutators.OuterBorderColor);
			receiver.Add<BlipWidget, float>(Mutators.OuterBorderThickness);
			receiver.Add<BlipWidget, Color>(Mutators.BorderColor);
			receiver.Add(Mutators.BorderGradient);
			receiver.Add<BlipWidget, float>(Mutators.BorderThickness);
			receiver.Add<BlipWidget, Color>(Mutators.BackgroundColor);
			receiver.Add<BlipWidget, Color>(Mutators.ContentColor);
			receiver.Add(Mutators.ContentGradient);
			receiver.Add<BlipWidget, float>(Mutators.ContentMargin);
			receiver.Add<BlipWidget, Color>(Mutators.BackgroundHighlightColor);
			receiver.Add(Mutators.BackgroundHighlightGradient);
		}

		/// <summary>
		/// Each step insets the previous rect on all four sides. With a 0,0–40,40 local rect and
		/// the defaults (outer 2, border 1, margin 4), background spans 2–38, highlight 3–37 and
		/// content 7–33. Each thickness is therefore subtracted twice from the width and height of
		/// every rect inside it.
		/// </summary>
		private void ComputeRectsAndSetupAllAtoms()
		{
			darkOutlineRect = UITransform.LocalRect;
			backgroundRect = darkOutlineRect;
			backgroundRect.xMin += outerBorderThickness;
			backgroundRect.xMax -= outerBorderThickness;
			backgroundRect.yMin += outerBorderThickness;
			backgroundRect.yMax -= outerBorderThickness;
			backgroundHighlightRect = backgroundRect;
			backgroundHighlightRect.xMin += borderThickness;
			backgroundHighlightRect.xMax -= borderThickness;
			backgroundHighlightRect.yMin += borderThickness;
			backgroundHighlightRect.yMax -= borderThickness;
			contentRect = backgroundHighlightRect;
			contentRect.xMin += contentMargin;
			contentRect.xMax -= contentMargin;
			contentRect.yMin += contentMargin;
			contentRect.yMax -= contentMargin;
			SetupAllAtoms();
		}

		/// <summary>
		/// Every layer is rewritten here, so callers that changed a shared rect need not know which
		/// layers use it.
		/// </summary>
		private void SetupAllAtoms()
		{
			SetupDarkOutlineAtom();
			SetupGoldOutlineAtom();
			SetupBackgroundAtom();
			SetupBackgroundHighlightAtom();
			SetupContentAtom();
		}

		/// <summary>
		/// The dark ring sits on the full local rect with a stroke of outerBorderThickness. It
		/// never takes a gradient, so only outerBorderColor changes its look.
		/// </summary>
		private void SetupDarkOutlineAtom()
		{
			UIPrimitiveCircleData dataToSet = default(UIPrimitiveCircleData);
			dataToSet.Color = outerBorderColor;
			// -1 marks that no gradient or material override atom is referenced.
			dataToSet.GradientId = -1;
			dataToSet.MaterialPropertyOverridesId = -1;
			dataToSet.Position = darkOutlineRect;
			dataToSet.TexTransform = AffineTransform2d.Identity;
			// Binding to the widget's matrix atom makes every circle follow the widget transform
			// without rebuilding its data.
			dataToSet.TransformId = UITransform.MatrixAtomId.Index;
			dataToSet.Texcoords = UITexture.White.Coordinates;
			dataToSet.StrokeWidth = outerBorderThickness;
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref darkOutlineId, ref dataToSet);
		}

		/// <summary>
		/// The gold ring shares backgroundRect with the background fill, so it outlines the
		/// background's edge with a stroke of borderThickness.
		/// </summary>
		private void SetupGoldOutlineAtom()
		{
			UIPrimitiveCircleData dataToSet = default(UIPrimitiveCircleData);
			dataToSet.Color = borderColor;
			// When a border gradient is set, its atom index replaces -1, and the gradient is
			// combined with borderColor by the drawer.
			dataToSet.GradientId = BorderGradient?.GetAtomId().Index ?? (-1);
			dataToSet.MaterialPropertyOverridesId = -1;
			dataToSet.Position = backgroundRect;
			dataToSet.TexTransform = AffineTransform2d.Identity;
			dataToSet.TransformId = UITransform.MatrixAtomId.Index;
			dataToSet.Texcoords = UITexture.White.Coordinates;
			dataToSet.StrokeWidth = borderThickness;
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref goldOutlineId, ref dataToSet);
		}

		/// <summary>
		/// The background fill takes no gradient, so backgroundColor alone sets it.
		/// </summary>
		private void SetupBackgroundAtom()
		{
			UIPrimitiveCircleData dataToSet = default(UIPrimitiveCircleData);
			dataToSet.Color = backgroundColor;
			dataToSet.GradientId = -1;
			dataToSet.MaterialPropertyOverridesId = -1;
			dataToSet.Position = backgroundRect;
			dataToSet.TexTransform = AffineTransform2d.Identity;
			dataToSet.TransformId = UITransform.MatrixAtomId.Index;
			dataToSet.Texcoords = UITexture.White.Coordinates;
			// The three fill layers pass -1 here, unlike the positive thickness used by the two
			// ring atoms.
			dataToSet.StrokeWidth = -1f;
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref backgroundId, ref dataToSet);
		}

		/// <summary>
		/// The highlight covers backgroundHighlightRect, which is the background rect inset by
		/// borderThickness, so it starts just inside the gold ring.
		/// </summary>
		private void SetupBackgroundHighlightAtom()
		{
			UIPrimitiveCircleData dataToSet = default(UIPrimitiveCircleData);
			dataToSet.Color = backgroundHighlightColor;
			dataToSet.GradientId = BackgroundHighlightGradient?.GetAtomId().Index ?? (-1);
			dataToSet.MaterialPropertyOverridesId = -1;
			dataToSet.Position = backgroundHighlightRect;
			dataToSet.TexTransform = AffineTransform2d.Identity;
			dataToSet.TransformId = UITransform.MatrixAtomId.Index;
			dataToSet.Texcoords = UITexture.White.Coordinates;
			dataToSet.StrokeWidth = -1f;
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref backgroundHighlightId, ref dataToSet);
		}

		/// <summary>
		/// The content circle is the innermost layer, inset from the highlight by contentMargin,
		/// and it can take its own gradient.
		/// </summary>
		private void SetupContentAtom()
		{
			UIPrimitiveCircleData dataToSet = default(UIPrimitiveCircleData);
			dataToSet.Color = contentColor;
			dataToSet.GradientId = ContentGradient?.GetAtomId().Index ?? (-1);
			dataToSet.MaterialPropertyOverridesId = -1;
			dataToSet.Position = contentRect;
			dataToSet.TexTransform = AffineTransform2d.Identity;
			dataToSet.TransformId = UITransform.MatrixAtomId.Index;
			dataToSet.Texcoords = UITexture.White.Coordinates;
			dataToSet.StrokeWidth = -1f;
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref contentId, ref dataToSet);
		}
	}
}
