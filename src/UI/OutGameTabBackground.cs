/*
 * Builds a tab background from five rect atoms: a background, a second background, a blurred rect,
 * a highlight that may carry a gradient, and a line along the yMax edge. The atoms are allocated
 * in `AllocateAtoms` and filled by the `Setup*Atom` methods from cached rects and colours.
 * `Render` then draws them in a fixed sequence, wrapping the blur rect in `blurDrawer`'s
 * Begin/End. Each property setter stores its field and rebuilds only the atom that depends on it.
 * `Load`, `OnValidate` once loaded, and transform size, position or visibility changes all
 * recompute the rects from `UITransform.LocalRect` and rebuild every atom. Style mutators write
 * through these property setters, so applying a style refreshes the matching atom.
 */
using System;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Mutators;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	public class OutGameTabBackground : UIWidget
	{
		/// <summary>
		/// The setter recomputes lineRect before rebuilding the line atom, because SetupLineAtom
		/// reads lineRect.
		/// </summary>
		public float LineWidth
		{
			get
			{
				return lineWidth;
			}
			set
			{
				lineWidth = value;
				ComputeLineRect();
				SetupLineAtom();
			}
		}

		/// <summary>
		/// This and the other private properties are reached through the Mutators below, which keep
		/// the atom in sync with the field.
		/// </summary>
		private Color BackgroundColor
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

		private Color BackgroundColorTmp
		{
			get
			{
				return backgroundColorTmp;
			}
			set
			{
				backgroundColorTmp = value;
				SetupBackgroundTmpAtom();
			}
		}

		private Color BlurColor
		{
			get
			{
				return blurColor;
			}
			set
			{
				blurColor = value;
				SetupBlurAtom();
			}
		}

		private Color HighlightColor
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

		/// <summary>
		/// The gradient's atom index feeds the highlight atom's GradientId, so any assignment
		/// invalidates the new buffer, stores it, and then rebuilds the highlight atom.
		/// </summary>
		private UIGradient HighlightGradient
		{
			get
			{
				return highlightGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				highlightGradient.SetValue(value);
				SetupHighlightAtom();
			}
		}

		private float LineHeight
		{
			get
			{
				return lineHeight;
			}
			set
			{
				lineHeight = value;
				ComputeLineRect();
				SetupLineAtom();
			}
		}

		// [0..1]
		private float LineWidthFactor
		{
			get
			{
				return lineWidthFactor;
			}
			set
			{
				// Out-of-range style values are clamped, for example 1.5 becomes 1 and -0.2
				// becomes 0.
				lineWidthFactor = Mathf.Clamp01(value);
				ComputeLineRect();
				SetupLineAtom();
			}
		}

		private Color LineColor
		{
			get
			{
				return lineColor;
			}
			set
			{
				lineColor = value;
				SetupLineAtom();
			}
		}

		/// <summary>
		/// The draws run in this fixed sequence: background, second background, blurred rect,
		/// highlight, line.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			drawer.Rect(ref backgroundRectId);
			drawer.Rect(ref backgroundTmpRectId);
			RenderBlur(drawer);
			drawer.Rect(ref highlightRectId);
			drawer.Rect(ref lineRectId);
		}

		protected override void AllocateAtoms()
		{
			// Ids stay UIAtomId.Invalid until this runs, and the Setup methods write to these ids
			// through SetData.
			backgroundRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			backgroundTmpRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			blurRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			highlightRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			lineRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
		}

		protected override void DeallocateAtoms()
		{
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref backgroundRectId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref backgroundTmpRectId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref blurRectId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref highlightRectId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref lineRectId);
		}

		protected override void Load()
		{
			base.Load();
			// The gradient buffer is invalidated before the atoms are built, so the highlight atom
			// picks up fresh gradient content.
			HighlightGradient?.InvalidateBufferContent();
			ComputeRectsAndSetupAllAtoms();
		}

		protected override void Unload()
		{
			base.Unload();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			if (Loaded)
			{
				HighlightGradient?.InvalidateBufferContent();
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Both the cached background rect and each atom's TransformId come from UITransform, so
		/// any position or size change rebuilds everything.
		/// </summary>
		protected override void OnTransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged)
		{
			if (Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
			if (Loaded)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add(Mutators.BackgroundColor);
			receiver.Add(Mutators.BackgroundTmpColor);
			receiver.Add(Mutators.BlurColor);
			receiver.Add(Mutators.HighlightColor);
			receiver.Add(Mutators.HighlightGradient);
			receiver.Add(Mutators.LineWidth);
			receiver.Add(Mutators.LineWidthFactor);
			receiver.Add(Mutators.LineHeight);
			receiver.Add(Mutators.LineColor);
		}

		private void ComputeRectsAndSetupAllAtoms()
		{
			// The background rect must be cached first, because ComputeLineRect copies it.
			backgroundRect = UITransform.LocalRect;
			ComputeLineRect();
			SetupAllAtoms();
		}

		private void ComputeLineRect()
		{
			// With lineWidth 24 and factor 0.5, the line is 12 wide. For a 100x40 rect at the
			// origin with lineHeight 2, this gives yMin 38 with yMax kept at 40, xMin = (100 - 12)
			// * 0.5 = 44, and xMax 56. xMin is derived from the width alone.
			var lineFullWidth = lineWidth * lineWidthFactor;
			lineRect = new Rect(backgroundRect);
			lineRect.yMin = lineRect.yMax - lineHeight;
			lineRect.xMin = (lineRect.width - lineFullWidth) * 0.5f;
			lineRect.xMax = lineRect.xMin + lineFullWidth;
		}

		private void SetupAllAtoms()
		{
			SetupBackgroundAtom();
			SetupBackgroundTmpAtom();
			SetupBlurAtom();
			SetupHighlightAtom();
			SetupLineAtom();
		}

		/// <summary>
		/// The background, second background and blur atoms share one template that differs only in
		/// colour and atom id: a white texture, no slicing, no material overrides, no gradient,
		/// identity texture transform, and backgroundRect as position.
		/// </summary>
		private void SetupBackgroundAtom()
		{
			UIPrimitiveRectData background = new UIPrimitiveRectData()
			{
				Color = backgroundColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = backgroundRect,
				StrokeWidth = -1.0f,
				Texcoords = UITexture.White.Coordinates,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref backgroundRectId, ref background);
		}

		private void SetupBackgroundTmpAtom()
		{
			UIPrimitiveRectData background = new UIPrimitiveRectData()
			{
				Color = backgroundColorTmp,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = backgroundRect,
				StrokeWidth = -1.0f,
				Texcoords = UITexture.White.Coordinates,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref backgroundTmpRectId, ref background);
		}

		private void SetupBlurAtom()
		{
			UIPrimitiveRectData background = new UIPrimitiveRectData()
			{
				Color = blurColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = backgroundRect,
				StrokeWidth = -1.0f,
				Texcoords = UITexture.White.Coordinates,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref blurRectId, ref background);
		}

		/// <summary>
		/// The only atom that takes a gradient; GradientId is -1 when the highlight gradient is
		/// null.
		/// </summary>
		private void SetupHighlightAtom()
		{
			UIPrimitiveRectData highlight = new UIPrimitiveRectData()
			{
				Color = highlightColor,
				GradientId = HighlightGradient?.GetAtomId().Index ?? -1,
				MaterialPropertyOverridesId = -1,
				Position = backgroundRect,
				StrokeWidth = -1.0f,
				Texcoords = UITexture.White.Coordinates,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref highlightRectId, ref highlight);
		}

		/// <summary>
		/// Positioned by lineRect instead of backgroundRect, so ComputeLineRect must run first
		/// whenever a line dimension changes.
		/// </summary>
		private void SetupLineAtom()
		{
			UIPrimitiveRectData line = new UIPrimitiveRectData()
			{
				Color = lineColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = lineRect,
				StrokeWidth = -1.0f,
				Texcoords = UITexture.White.Coordinates,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0,
				TransformId = UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref lineRectId, ref line);
		}

		/// <summary>
		/// The alpha policy maps as follows: Auto preserves alpha only when the drawer's offset
		/// screen stack holds at least two entries, Preserve always preserves it, and any other
		/// value does not. The blur atom is drawn between Begin and End over backgroundRect, using
		/// the global matrix.
		/// </summary>
		private void RenderBlur(UIPrimitiveDrawer drawer)
		{
			// This initial value is overwritten by every branch of the switch below.
			var preserveAlphaValue = true;
			switch (preserveAlpha)
			{
				case UIBlur.PreserveAlphaPolicyEnum.Auto:
					preserveAlphaValue = drawer.CurrentOffsetScreenStackSize >= 2;
					break;
				case UIBlur.PreserveAlphaPolicyEnum.Preserve:
					preserveAlphaValue = true;
					break;
				default:
					preserveAlphaValue = false;
					break;
			}
			blurDrawer.AddToMaterialProperties(ref blurPropertyBlock);
			blurDrawer.Begin(UITransform.LocalToGlobalMatrix, backgroundRect, material, drawer);
			drawer.Rect(ref blurRectId);
			blurDrawer.End(drawer, preserveAlphaValue);
		}

		[Header("Background")]
		[SerializeField]
		private Color backgroundColor = Color.white;
		[SerializeField]
		private Color backgroundColorTmp = Color.white;
		[SerializeField]
		private Color blurColor = Color.white;

		[Header("Blur")]
		[SerializeField]
		[UIMaterialId(UIPrimitiveType.Blur)]
		private UIMaterialId material;
		[SerializeField]
		private UIBlur.PreserveAlphaPolicyEnum preserveAlpha;
		/// <summary>
		/// Runtime-only state for the blur pass; it is not serialized.
		/// </summary>
		[NonSerialized]
		private UIMaterialPropertyOverrides blurPropertyBlock;
		[NonSerialized]
		private UIBlurDrawer blurDrawer;

		[Header("Highlight")]
		[SerializeField]
		private Color highlightColor = Color.clear;
		[SerializeField]
		private UIGradient.Reference highlightGradient;

		[Header("Line")]
		[SerializeField]
		private float lineWidth = 24.0f;
		[SerializeField]
		[Range(0, 1)]
		private float lineWidthFactor = 1.0f;
		[SerializeField]
		private float lineHeight = 2.0f;
		[SerializeField]
		private Color lineColor = Color.white;

		/// <summary>
		/// Stay Invalid until AllocateAtoms and are released by reference in DeallocateAtoms.
		/// </summary>
		private UIAtomId backgroundRectId = UIAtomId.Invalid;
		private UIAtomId backgroundTmpRectId = UIAtomId.Invalid;
		private UIAtomId blurRectId = UIAtomId.Invalid;
		private UIAtomId highlightRectId = UIAtomId.Invalid;
		private UIAtomId lineRectId = UIAtomId.Invalid;
		/// <summary>
		/// Cached geometry, refreshed by ComputeRectsAndSetupAllAtoms and by the line property
		/// setters.
		/// </summary>
		private Rect backgroundRect = Rect.zero;
		private Rect lineRect = Rect.zero;

		/// <summary>
		/// One static MutatorSet per style item, shared by every instance. The getters read the
		/// fields directly, except the gradient getter, which resolves the reference. The setters
		/// go through the properties so the affected atom is rebuilt.
		/// </summary>
		private static class Mutators
		{
			public static readonly MutatorSet<OutGameTabBackground, Color> BackgroundColor = new MutatorSet<OutGameTabBackground, Color>(Helpers.StyleItemIdentifiers.BackgroundColor,
				t => t.backgroundColor,
				(t, v) =>
				{
					t.BackgroundColor = v;
				}
			);

			/// <summary>
			/// The background tmp and line items are named inline here, while the others use the
			/// shared Helpers.StyleItemIdentifiers names.
			/// </summary>
			public static readonly MutatorSet<OutGameTabBackground, Color> BackgroundTmpColor = new MutatorSet<OutGameTabBackground, Color>(new StaticString("Background Tmp Color"),
				t => t.backgroundColorTmp,
				(t, v) =>
				{
					t.BackgroundColorTmp = v;
				}
			);

			public static readonly MutatorSet<OutGameTabBackground, Color> BlurColor = new MutatorSet<OutGameTabBackground, Color>(Helpers.StyleItemIdentifiers.BlurColor,
				t => t.blurColor,
				(t, v) =>
				{
					t.BlurColor = v;
				}
			);

			public static readonly MutatorSet<OutGameTabBackground, Color> HighlightColor = new MutatorSet<OutGameTabBackground, Color>(Helpers.StyleItemIdentifiers.HighlightColor,
				t => t.highlightColor,
				(t, v) =>
				{
					t.HighlightColor = v;
				}
			);

			public static readonly MutatorSet<OutGameTabBackground, UIGradient> HighlightGradient = new MutatorSet<OutGameTabBackground, UIGradient>(Helpers.StyleItemIdentifiers.HighlightGradient,
				t => t.HighlightGradient,
				(t, v) =>
				{
					t.HighlightGradient = v;
				}
			);

			public static readonly MutatorSet<OutGameTabBackground, float> LineWidth = new MutatorSet<OutGameTabBackground, float>(new StaticString("Line Width"),
				t => t.lineWidth,
				(t, v) =>
				{
					t.LineWidth = v;
				}
			);

			public static readonly MutatorSet<OutGameTabBackground, float> LineWidthFactor = new MutatorSet<OutGameTabBackground, float>(new StaticString("Line Width Factor"),
				t => t.lineWidthFactor,
				(t, v) =>
				{
					t.LineWidthFactor = v;
				}
			);

			public static readonly MutatorSet<OutGameTabBackground, float> LineHeight = new MutatorSet<OutGameTabBackground, float>(new StaticString("Line Height"),
				t => t.lineHeight,
				(t, v) =>
				{
					t.LineHeight = v;
				}
			);

			public static readonly MutatorSet<OutGameTabBackground, Color> LineColor = new MutatorSet<OutGameTabBackground, Color>(new StaticString("Line Color"),
				t => t.lineColor,
				(t, v) =>
				{
					t.LineColor = v;
				}
			);
		}
	}
}
