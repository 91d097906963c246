/*
 * Draws a unit portrait as a stack of rectangle primitives: a background, a border, two highlight
 * layers, a content fill and an optional bright-gradient overlay all share one shape texture, and
 * the unit image is drawn on top with its own texture and material. Style mutators and private
 * property setters store a value and, once the widget is loaded, either rebuild the one affected
 * atom or recompute every rect and rebuild every atom. Load resolves both materials and builds the
 * geometry from the transform's local rect. AllocateAtoms and DeallocateAtoms own the seven atom
 * ids, and Render submits them in a fixed order, skipping layers by highlight alpha, the hide flag
 * and the presence of a bright gradient.
 */
using Cyrotor.UI;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Unity also runs this component in the editor, so inspector edits reach OnValidate and redraw
	/// the portrait without entering play mode.
	/// </summary>
	[ExecuteInEditMode]
	public class UnitItemPortrait : UIWidget
	{
		/// <summary>
		/// Identifier for the one style item that this widget declares itself; the others come from
		/// the shared Helpers identifiers.
		/// </summary>
		private static class StyleItemIdentifiers
		{
			public static readonly StaticString HideUnitImage = new StaticString("Hide Unit Image");
		}

		/// <summary>
		/// Each mutator pairs a style identifier with a getter and a setter. Most setters go
		/// through the private properties, so a style change on a loaded widget rebuilds its atoms,
		/// while most getters read the backing field directly.
		/// </summary>
		private static class Mutators
		{
			public static readonly MutatorSet<UnitItemPortrait, UITexture> Shape = new MutatorSet<UnitItemPortrait, UITexture>(Helpers.StyleItemIdentifiers.Shape, (UnitItemPortrait t) => t.Shape, delegate(UnitItemPortrait t, UITexture x)
			{
				t.Shape = x;
			});

			/// <summary>
			/// Writing through ShapeRelativeMargins recomputes every rect, because all shape rects
			/// derive from the background rect.
			/// </summary>
			public static readonly MutatorSet<UnitItemPortrait, RelativeMargins> ShapeMargin = new MutatorSet<UnitItemPortrait, RelativeMargins>(Helpers.StyleItemIdentifiers.ShapeMargin, (UnitItemPortrait t) => t.shapeRelativeMargins, delegate(UnitItemPortrait t, RelativeMargins x)
			{
				t.ShapeRelativeMargins = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, Color> BackgroundColor = new MutatorSet<UnitItemPortrait, Color>(Helpers.StyleItemIdentifiers.BackgroundColor, (UnitItemPortrait t) => t.backgroundColor, delegate(UnitItemPortrait t, Color x)
			{
				t.BackgroundColor = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, float> BackgroundThickness = new MutatorSet<UnitItemPortrait, float>(Helpers.StyleItemIdentifiers.BackgroundThickness, (UnitItemPortrait t) => t.backgroundThickness, delegate(UnitItemPortrait t, float x)
			{
				t.BackgroundThickness = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, float> HighlightThickness = new MutatorSet<UnitItemPortrait, float>(Helpers.StyleItemIdentifiers.HighlightThickness, (UnitItemPortrait t) => t.highlightThickness, delegate(UnitItemPortrait t, float x)
			{
				t.HighlightThickness = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, Color> HighlightColor = new MutatorSet<UnitItemPortrait, Color>(Helpers.StyleItemIdentifiers.HighlightColor, (UnitItemPortrait t) => t.highlightColor, delegate(UnitItemPortrait t, Color x)
			{
				t.HighlightColor = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, float> OuterHighlightThickness = new MutatorSet<UnitItemPortrait, float>(Helpers.StyleItemIdentifiers.OuterHighlightThickness, (UnitItemPortrait t) => t.outerHighlightThickness, delegate(UnitItemPortrait t, float x)
			{
				t.OuterHighlightThickness = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, Color> OuterHighlightColor = new MutatorSet<UnitItemPortrait, Color>(Helpers.StyleItemIdentifiers.OuterHighlightColor, (UnitItemPortrait t) => t.outerHighlightColor, delegate(UnitItemPortrait t, Color x)
			{
				t.OuterHighlightColor = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, float> HighlightAlphaMultiplier = new MutatorSet<UnitItemPortrait, float>(Helpers.StyleItemIdentifiers.HighlightAlphaMultiplier, (UnitItemPortrait t) => t.highlightAlphaMultiplier, delegate(UnitItemPortrait t, float x)
			{
				t.HighlightAlphaMultiplier = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, Color> BorderColor = new MutatorSet<UnitItemPortrait, Color>(Helpers.StyleItemIdentifiers.BorderColor, (UnitItemPortrait t) => t.borderColor, delegate(UnitItemPortrait t, Color x)
			{
				t.BorderColor = x;
			});

			/// <summary>
			/// Both getter and setter use the property, so reads resolve the gradient reference and
			/// writes invalidate the new gradient and rebuild the border atom.
			/// </summary>
			public static readonly MutatorSet<UnitItemPortrait, UIGradient> BorderGradient = new MutatorSet<UnitItemPortrait, UIGradient>(Helpers.StyleItemIdentifiers.BorderGradient, (UnitItemPortrait t) => t.BorderGradient, delegate(UnitItemPortrait t, UIGradient x)
			{
				t.BorderGradient = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, float> BorderThickness = new MutatorSet<UnitItemPortrait, float>(Helpers.StyleItemIdentifiers.BorderThickness, (UnitItemPortrait t) => t.borderThickness, delegate(UnitItemPortrait t, float x)
			{
				t.BorderThickness = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, Color> ContentColor = new MutatorSet<UnitItemPortrait, Color>(Helpers.StyleItemIdentifiers.ContentColor, (UnitItemPortrait t) => t.contentColor, delegate(UnitItemPortrait t, Color x)
			{
				t.ContentColor = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, UIGradient> ContentBrightGradient = new MutatorSet<UnitItemPortrait, UIGradient>(Helpers.StyleItemIdentifiers.ContentBrightGradient, (UnitItemPortrait t) => t.ContentBrightGradient, delegate(UnitItemPortrait t, UIGradient x)
			{
				t.ContentBrightGradient = x;
			});

			public static readonly MutatorSet<UnitItemPortrait, RelativeMargins> IconRelativeMargin = new MutatorSet<UnitItemPortrait, RelativeMargins>(Helpers.StyleItemIdentifiers.IconRelativeMargin, (UnitItemPortrait t) => t.unitImageRelativeMargins, delegate(UnitItemPortrait t, RelativeMargins x)
			{
				t.UnitImageRelativeMargins = x;
			});

			/// <summary>
			/// The setter writes the field, not a property, so no atom is rebuilt; Render reads the
			/// flag on every call, so the change shows on the next draw.
			/// </summary>
			public static readonly MutatorSet<UnitItemPortrait, bool> HideUnitImage = new MutatorSet<UnitItemPortrait, bool>(StyleItemIdentifiers.HideUnitImage, (UnitItemPortrait t) => t.hideUnitImage, delegate(UnitItemPortrait t, bool x)
			{
				t.hideUnitImage = x;
			});
		}

		/// <summary>
		/// One texture shared by all six shape atoms; only the unit image uses a different texture.
		/// </summary>
		[Header("Shape")]
		[SerializeField]
		private UITexture shape = UITexture.None;

		/// <summary>
		/// Fractions of the local rect's width and height; for example Left 0.1 on a 200-wide rect
		/// moves the left edge in by 20.
		/// </summary>
		[SerializeField]
		[Tooltip("Relative to the UITransform")]
		private RelativeMargins shapeRelativeMargins = RelativeMargins.None;

		[Header("Background")]
		[SerializeField]
		private Color backgroundColor = Color.white;

		/// <summary>
		/// Inset in local units from the background rect to the border rect, so the background
		/// shows as a band this wide around the border.
		/// </summary>
		[SerializeField]
		private float backgroundThickness = 3f;

		/// <summary>
		/// Only the id is serialized; Load and OnValidate turn it into shapeResolvedMaterial.
		/// </summary>
		[UIMaterialId(UIPrimitiveType.Rect)]
		[SerializeField]
		private UIMaterialId shapeMaterial;

		[Header("Border")]
		[SerializeField]
		private Color borderColor = Color.white;

		/// <summary>
		/// Inset from the border rect to the content rect, which leaves a border band of this
		/// width.
		/// </summary>
		[SerializeField]
		private float borderThickness = 2f;

		[Header("Highlight")]
		[SerializeField]
		private float highlightThickness = 4f;

		[SerializeField]
		private Color highlightColor = Color.yellow;

		/// <summary>
		/// Further outset measured from the highlight rect, not from the border rect.
		/// </summary>
		[SerializeField]
		private float outerHighlightThickness = 8f;

		[SerializeField]
		private Color outerHighlightColor = Color.yellow;

		/// <summary>
		/// Scales the alpha of both highlight layers; at zero Render skips them entirely.
		/// </summary>
		[SerializeField]
		[Range(0f, 1f)]
		private float highlightAlphaMultiplier = 1f;

		/// <summary>
		/// Null until Load and cleared again in Unload.
		/// </summary>
		private Material shapeResolvedMaterial;

		/// <summary>
		/// When it resolves to null the border atom gets gradient id -1 and uses borderColor alone.
		/// </summary>
		[SerializeField]
		private UIGradient.Reference borderGradient;

		[Header("Content")]
		[SerializeField]
		private Color contentColor = Color.white;

		/// <summary>
		/// When it resolves to null the bright overlay is not drawn, although its atom is still set
		/// up.
		/// </summary>
		[SerializeField]
		private UIGradient.Reference contentBrightGradient;

		[Header("Unit")]
		[SerializeField]
		private UITexture unitImage = UITexture.None;

		[SerializeField]
		[Tooltip("Relative to the UITransform")]
		private RelativeMargins unitImageRelativeMargins = RelativeMargins.None;

		[UIMaterialId(UIPrimitiveType.Rect)]
		[SerializeField]
		private UIMaterialId unitImageMaterial;

		private Material unitImageResolvedMaterial;

		/// <summary>
		/// Cached rects, all rewritten together by ComputeAllRectsAndSetupAllAtoms and read by the
		/// Setup methods.
		/// </summary>
		private Rect backgroundRect = Rect.zero;

		private Rect borderRect = Rect.zero;

		private Rect outerHighlightRect = Rect.zero;

		private Rect highlightRect = Rect.zero;

		private Rect contentRect = Rect.zero;

		private Rect unitImageRect = Rect.zero;

		/// <summary>
		/// Ids stay Invalid until AllocateAtoms runs.
		/// </summary>
		private UIAtomId backgroundAtomId = UIAtomId.Invalid;

		private UIAtomId borderAtomId = UIAtomId.Invalid;

		private UIAtomId outerHighlightAtomId = UIAtomId.Invalid;

		private UIAtomId highlightAtomId = UIAtomId.Invalid;

		private UIAtomId contentAtomId = UIAtomId.Invalid;

		private UIAtomId contentBrightAtomId = UIAtomId.Invalid;

		private UIAtomId unitImageAtomId = UIAtomId.Invalid;

		[SerializeField]
		private bool hideUnitImage;

		/// <summary>
		/// Setting a new image rebuilds only the image atom, since unitImageRect does not depend on
		/// the texture.
		/// </summary>
		public UITexture UnitImage
		{
			get
			{
				return unitImage;
			}
			set
			{
				unitImage = value;
				// Before loading the value is only stored; Load builds the atom from it later.
				if (base.Loaded)
				{
					SetupUnitImageAtom();
				}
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
				// Marks the new gradient's buffer content invalid before it is stored; assigning
				// null clears the reference and the border falls back to gradient id -1.
				value?.InvalidateBufferContent();
				borderGradient.SetValue(value);
				if (base.Loaded)
				{
					SetupBorderAtom();
				}
			}
		}

		public UIGradient ContentBrightGradient
		{
			get
			{
				return contentBrightGradient.GetValue();
			}
			set
			{
				value?.InvalidateBufferContent();
				contentBrightGradient.SetValue(value);
				if (base.Loaded)
				{
					SetupContentBrightAtom();
				}
			}
		}

		/// <summary>
		/// A new shape texture changes texture coordinates but no geometry, so every atom is
		/// rebuilt without recomputing rects.
		/// </summary>
		private UITexture Shape
		{
			get
			{
				return shape;
			}
			set
			{
				shape = value;
				if (base.Loaded)
				{
					SetupAllAtoms();
				}
			}
		}

		private RelativeMargins ShapeRelativeMargins
		{
			get
			{
				return shapeRelativeMargins;
			}
			set
			{
				shapeRelativeMargins = value;
				if (base.Loaded)
				{
					ComputeAllRectsAndSetupAllAtoms();
				}
			}
		}

		private RelativeMargins UnitImageRelativeMargins
		{
			get
			{
				return unitImageRelativeMargins;
			}
			set
			{
				unitImageRelativeMargins = value;
				if (base.Loaded)
				{
					ComputeAllRectsAndSetupAllAtoms();
				}
			}
		}

		/// <summary>
		/// Changes the border rect and, through it, the highlight, outer highlight and content
		/// rects, so everything is recomputed.
		/// </summary>
		private float BackgroundThickness
		{
			get
			{
				return backgroundThickness;
			}
			set
			{
				backgroundThickness = value;
				if (base.Loaded)
				{
					ComputeAllRectsAndSetupAllAtoms();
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
					SetupBorderAtom();
				}
			}
		}

		/// <summary>
		/// Only the content rect actually moves, but the full recompute keeps all rects consistent.
		/// </summary>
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
					ComputeAllRectsAndSetupAllAtoms();
				}
			}
		}

		private Color OuterHighlightColor
		{
			get
			{
				return outerHighlightColor;
			}
			set
			{
				outerHighlightColor = value;
				if (base.Loaded)
				{
					SetupOuterHighlightAtom();
				}
			}
		}

		private float OuterHighlightThickness
		{
			get
			{
				return outerHighlightThickness;
			}
			set
			{
				outerHighlightThickness = value;
				if (base.Loaded)
				{
					ComputeAllRectsAndSetupAllAtoms();
				}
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
				if (base.Loaded)
				{
					SetupHighlightAtom();
				}
			}
		}

		/// <summary>
		/// Both highlight colours are scaled by this value, so both highlight atoms are rebuilt.
		/// </summary>
		private float HighlightAlphaMultiplier
		{
			get
			{
				return highlightAlphaMultiplier;
			}
			set
			{
				highlightAlphaMultiplier = value;
				if (base.Loaded)
				{
					SetupOuterHighlightAtom();
					SetupHighlightAtom();
				}
			}
		}

		private float HighlightThickness
		{
			get
			{
				return highlightThickness;
			}
			set
			{
				highlightThickness = value;
				// outerHighlightRect is built from highlightRect, so all rects are recomputed.
				if (base.Loaded)
				{
					ComputeAllRectsAndSetupAllAtoms();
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

		protected override void Load()
		{
			base.Load();
			// Materials are resolved before the atoms are built so Render has them on the first
			// draw.
			shapeResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, UIBlendType.Normal, shapeMaterial.Id);
			unitImageResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, UIBlendType.Normal, unitImageMaterial.Id);
			ComputeAllRectsAndSetupAllAtoms();
		}

		protected override void Unload()
		{
			// Materials are dropped before the base unload; Load resolves them again.
			shapeResolvedMaterial = null;
			unitImageResolvedMaterial = null;
			base.Unload();
		}

		protected override void AllocateAtoms()
		{
			base.AllocateAtoms();
			// Seven ids, one per layer; ComputeAllRectsAndSetupAllAtoms and the Setup methods
			// write their data.
			backgroundAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			borderAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			outerHighlightAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			highlightAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			contentAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			contentBrightAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			unitImageAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
		}

		protected override void DeallocateAtoms()
		{
			// Each id is released by reference, mirroring the allocation above.
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref backgroundAtomId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref borderAtomId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref outerHighlightAtomId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref highlightAtomId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref contentAtomId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref contentBrightAtomId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref unitImageAtomId);
			base.DeallocateAtoms();
		}

		protected override void OnValidate()
		{
			base.OnValidate();
			// Nothing to rebuild before loading; Load covers it.
			if (!base.Loaded)
			{
				return;
			}
			// Inspector edits can change serialized fields without passing through the setters, so
			// gradients are invalidated, materials re-resolved and all geometry rebuilt here.
			BorderGradient?.InvalidateBufferContent();
			ContentBrightGradient?.InvalidateBufferContent();
			shapeResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, UIBlendType.Normal, shapeMaterial.Id);
			unitImageResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, UIBlendType.Normal, unitImageMaterial.Id);
			ComputeAllRectsAndSetupAllAtoms();
		}

		protected override void OnTransformLocalRectChanged()
		{
			if (base.Loaded)
			{
				// Every rect derives from UITransform.LocalRect, so a size change needs a full
				// recompute.
				ComputeAllRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Layers are submitted in this order: background, border, outer highlight, highlight,
		/// content, bright overlay, unit image.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			drawer.Rect(ref backgroundAtomId, shape, shapeResolvedMaterial);
			drawer.Rect(ref borderAtomId, shape, shapeResolvedMaterial);
			// Any positive multiplier draws both highlights; only zero or a negative value skips
			// them.
			if (highlightAlphaMultiplier > float.Epsilon)
			{
				drawer.Rect(ref outerHighlightAtomId, shape, shapeResolvedMaterial);
				drawer.Rect(ref highlightAtomId, shape, shapeResolvedMaterial);
			}
			drawer.Rect(ref contentAtomId, shape, shapeResolvedMaterial);
			// Hiding the unit image also hides the bright overlay.
			if (!hideUnitImage)
			{
				if (ContentBrightGradient != null)
				{
					drawer.Rect(ref contentBrightAtomId, shape, shapeResolvedMaterial);
				}
				drawer.Rect(ref unitImageAtomId, unitImage, unitImageResolvedMaterial);
			}
		}

		/// <summary>
		/// Registers all sixteen mutators; the two gradient mutators use the single-type-argument
		/// Add overload.
		/// </summary>
		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add<UnitItemPortrait, UITexture>(Mutators.Shape);
			receiver.Add<UnitItemPortrait, RelativeMargins>(Mutators.ShapeMargin);
			receiver.Add<UnitItemPortrait, Color>(Mutators.BackgroundColor);
			receiver.Add<UnitItemPortrait, float>(Mutators.BackgroundThickness);
			receiver.Add<UnitItemPortrait, float>(Mutators.HighlightThickness);
			receiver.Add<UnitItemPortrait, Color>(Mutators.HighlightColor);
			receiver.Add<UnitItemPortrait, float>(Mutators.OuterHighlightThickness);
			receiver.Add<UnitItemPortrait, Color>(Mutators.OuterHighlightColor);
			receiver.Add<UnitItemPortrait, float>(Mutators.HighlightAlphaMultiplier);
			receiver.Add<UnitItemPortrait, Color>(Mutators.BorderColor);
			receiver.Add<UnitItemPortrait>(Mutators.BorderGradient);
			receiver.Add<UnitItemPortrait, float>(Mutators.BorderThickness);
			receiver.Add<UnitItemPortrait, Color>(Mutators.ContentColor);
			receiver.Add<UnitItemPortrait>(Mutators.ContentBrightGradient);
			receiver.Add<UnitItemPortrait, RelativeMargins>(Mutators.IconRelativeMargin);
			receiver.Add<UnitItemPortrait, bool>(Mutators.HideUnitImage);
		}

		/// <summary>
		/// Example with a 100 by 100 local rect at the origin, shape margins of 0.1 on each side
		/// and the default thicknesses: background x 10 to 90, border 13 to 87, highlight 9 to 91,
		/// outer highlight 1 to 99, content 15 to 85; y follows the same steps, with Top applied to
		/// yMin and Bottom to yMax.
		/// </summary>
		private void ComputeAllRectsAndSetupAllAtoms()
		{
			Rect localRect = base.UITransform.LocalRect;
			backgroundRect = localRect;
			backgroundRect.xMin += localRect.width * shapeRelativeMargins.Left;
			backgroundRect.xMax -= localRect.width * shapeRelativeMargins.Right;
			backgroundRect.yMin += localRect.height * shapeRelativeMargins.Top;
			backgroundRect.yMax -= localRect.height * shapeRelativeMargins.Bottom;
			borderRect = backgroundRect;
			borderRect.xMin += backgroundThickness;
			borderRect.xMax -= backgroundThickness;
			borderRect.yMin += backgroundThickness;
			borderRect.yMax -= backgroundThickness;
			highlightRect = borderRect;
			highlightRect.xMin -= highlightThickness;
			highlightRect.xMax += highlightThickness;
			highlightRect.yMin -= highlightThickness;
			highlightRect.yMax += highlightThickness;
			// Built from highlightRect, so the outer highlight's total outset from the border is
			// highlightThickness plus outerHighlightThickness.
			outerHighlightRect = highlightRect;
			outerHighlightRect.xMin -= outerHighlightThickness;
			outerHighlightRect.xMax += outerHighlightThickness;
			outerHighlightRect.yMin -= outerHighlightThickness;
			outerHighlightRect.yMax += outerHighlightThickness;
			// Content is inset from borderRect, not from backgroundRect, so its total inset is
			// backgroundThickness plus borderThickness.
			contentRect = borderRect;
			contentRect.xMin += borderThickness;
			contentRect.xMax -= borderThickness;
			contentRect.yMin += borderThickness;
			contentRect.yMax -= borderThickness;
			// The unit image uses its own margins against the full local rect and ignores every
			// thickness.
			unitImageRect = localRect;
			unitImageRect.xMin += localRect.width * unitImageRelativeMargins.Left;
			unitImageRect.xMax -= localRect.width * unitImageRelativeMargins.Right;
			unitImageRect.yMin += localRect.height * unitImageRelativeMargins.Top;
			unitImageRect.yMax -= localRect.height * unitImageRelativeMargins.Bottom;
			// Rects must be computed first, because each Setup method reads the cached rects.
			SetupAllAtoms();
		}

		/// <summary>
		/// Rebuilds every atom from the cached rects and current colours without touching geometry.
		/// </summary>
		private void SetupAllAtoms()
		{
			SetupBackgroundAtom();
			SetupBorderAtom();
			SetupOuterHighlightAtom();
			SetupHighlightAtom();
			SetupContentAtom();
			SetupContentBrightAtom();
			SetupUnitImageAtom();
		}

		private void SetupBackgroundAtom()
		{
			SetupShapeAtom(ref backgroundAtomId, backgroundRect, backgroundColor);
		}

		private void SetupBorderAtom()
		{
			// Uses the gradient's atom index when one is set, otherwise -1.
			SetupShapeAtom(ref borderAtomId, borderRect, borderColor, BorderGradient?.GetAtomId().Index ?? (-1));
		}

		private void SetupOuterHighlightAtom()
		{
			// A local copy is scaled, so the stored colour keeps its alpha; for example alpha 0.8
			// with a multiplier of 0.5 gives 0.4.
			Color color = outerHighlightColor;
			color.a *= highlightAlphaMultiplier;
			SetupShapeAtom(ref outerHighlightAtomId, outerHighlightRect, color);
		}

		private void SetupHighlightAtom()
		{
			Color color = highlightColor;
			color.a *= highlightAlphaMultiplier;
			SetupShapeAtom(ref highlightAtomId, highlightRect, color);
		}

		private void SetupContentAtom()
		{
			SetupShapeAtom(ref contentAtomId, contentRect, contentColor);
		}

		private void SetupContentBrightAtom()
		{
			// The overlay covers the same rect as the content fill, with a white tint and the
			// bright gradient's index, or -1 when none is set.
			SetupShapeAtom(ref contentBrightAtomId, contentRect, Color.white, ContentBrightGradient?.GetAtomId().Index ?? (-1));
		}

		/// <summary>
		/// Common builder for the six shape layers: every one uses shape's texture coordinates and
		/// the transform's matrix atom, and the gradient id defaults to -1 for none.
		/// </summary>
		private void SetupShapeAtom(ref UIAtomId atomId, Rect rect, Color color, int gradientId = -1)
		{
			// Requested on every setup, so the shape asset is asked for whenever any layer is
			// rebuilt.
			shape.RequestAsset();
			UIPrimitiveRectData data = new UIPrimitiveRectData
			{
				Position = rect,
				Texcoords = shape.Coordinates,
				Color = color,
				TexTransform = AffineTransform2d.Identity,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				TransformId = base.UITransform.MatrixAtomId.Index,
				GradientId = gradientId,
				StrokeWidth = -1f,
				MaterialPropertyOverridesId = -1,
				Flags = 0u
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref atomId, ref data);
		}

		private void SetupUnitImageAtom()
		{
			// Same fields as a shape atom, but with the unit image's texture, its own rect, a
			// white tint and no gradient.
			unitImage.RequestAsset();
			UIPrimitiveRectData data = new UIPrimitiveRectData
			{
				Position = unitImageRect,
				Texcoords = unitImage.Coordinates,
				Color = Color.white,
				TexTransform = AffineTransform2d.Identity,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				TransformId = base.UITransform.MatrixAtomId.Index,
				GradientId = -1,
				StrokeWidth = -1f,
				MaterialPropertyOverridesId = -1,
				Flags = 0u
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref unitImageAtomId, ref data);
		}
	}
}
