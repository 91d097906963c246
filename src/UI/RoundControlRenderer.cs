/*
 * A round button is drawn as stacked circle atoms plus one rect atom for a centered icon.
 * Serialized colors, thicknesses, gradients and icon settings feed nested rects built from the
 * bound widget's local rect: margin, then background-highlight thickness, then background
 * thickness, then the centered icon. The calls run AllocateAtoms, then Bind, which computes the
 * rects and writes every atom's data. Property setters, transform callbacks and OnValidate rewrite
 * the atoms after that, and Render queues them back to front. Each setup method reads the bound
 * widget, so setters need Bind to have run first.
 */
using System;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	[Serializable]
	[ExecuteInEditMode]
	public partial class RoundControlRenderer : IUIWidgetRenderer
	{
		[Header("Background")]
		[SerializeField]
		private Color backgroundColor = new Color(0.039215688f, 0.078431375f, 0.11764706f, 0.3f);

		[SerializeField]
		private float backgroundThickness = 2f;

		[Header("Button")]
		[SerializeField]
		private Color buttonColor = new Color(0.18431373f, 0.18431373f, 0.2509804f, 0.85f);

		/// <summary>
		/// The default alpha is zero, but Render draws this layer with no alpha check, unlike the
		/// two highlight layers.
		/// </summary>
		[SerializeField]
		private Color buttonTopBrightColor = new Color(1f, 0.8745098f, 0.58431375f, 0f);

		/// <summary>
		/// Reads go through GetValue, which can return null. A null gradient makes the atom's
		/// GradientId -1.
		/// </summary>
		[SerializeField]
		private UIGradient.Reference buttonTopBrightGradient;

		[Header("Border")]
		[SerializeField]
		private Color borderColor = new Color(1f, 0.8745098f, 0.58431375f, 1f);

		[SerializeField]
		private float borderThickness = 1f;

		[SerializeField]
		private UIGradient.Reference borderGradient;

		[Header("Highlight")]
		[SerializeField]
		private Color buttonHighlightColor = new Color(0.9607843f, 0.92156863f, 0.88235295f, 0f);

		[SerializeField]
		private UIGradient.Reference buttonHighlightGradient;

		[SerializeField]
		private Color backgroundHighlightColor = new Color(1f, 0.8745098f, 0.58431375f, 0f);

		[SerializeField]
		private float backgroundHighlightThickness = 2f;

		[SerializeField]
		private UIGradient.Reference backgroundHighlightGradient;

		[Header("Icon")]
		[SerializeField]
		private UITexture iconTexture = UITexture.None;

		[SerializeField]
		private Color iconColor = Color.white;

		/// <summary>
		/// This id is resolved into iconResolvedMaterial each time SetupIconAtom runs.
		/// </summary>
		[SerializeField]
		[UIMaterialId(UIPrimitiveType.Rect)]
		private UIMaterialId iconMaterial;

		[SerializeField]
		[UIVector2("Width :", "Height :", 50f, 50f)]
		private Vector2 iconWidthHeight = new Vector2(32f, 32f);

		/// <summary>
		/// This is recomputed by SetupIconAtom and cleared by Unbind. It is not serialized.
		/// </summary>
		[NonSerialized]
		private Material iconResolvedMaterial;

		[SerializeField]
		private float margin = 2f;

		/// <summary>
		/// Each atom id stays Invalid until AllocateAtoms runs. DeallocateAtoms takes every id by
		/// ref.
		/// </summary>
		private UIAtomId backgroundHighlightAtomId = UIAtomId.Invalid;

		private UIAtomId backgroundAtomId = UIAtomId.Invalid;

		private UIAtomId buttonAtomId = UIAtomId.Invalid;

		private UIAtomId borderAtomId = UIAtomId.Invalid;

		private UIAtomId buttonTopBrightAtomId = UIAtomId.Invalid;

		private UIAtomId buttonHighlightAtomId = UIAtomId.Invalid;

		private UIAtomId iconAtomId = UIAtomId.Invalid;

		/// <summary>
		/// These rects are cached by ComputeRectsAndSetupAllAtoms. Each one is an inset of the one
		/// before it.
		/// </summary>
		private Rect backgroundHighlightRect;

		private Rect backgroundRect;

		private Rect iconRect;

		private Rect buttonRect;

		/// <summary>
		/// This is null before Bind and after Unbind. The setup methods dereference it, and
		/// OnValidate is the only caller here that checks it.
		/// </summary>
		private UIWidget widget;

		/// <summary>
		/// Changing the texture rebuilds only the icon atom. Its position stays the same.
		/// </summary>
		public UITexture IconTexture
		{
			get
			{
				return iconTexture;
			}
			set
			{
				iconTexture = value;
				SetupIconAtom();
			}
		}

		public Color IconColor
		{
			get
			{
				return iconColor;
			}
			set
			{
				iconColor = value;
				SetupIconAtom();
			}
		}

		/// <summary>
		/// The icon rect is centered from this size, so a new size needs a full rect recompute.
		/// </summary>
		public Vector2 IconWidthHeight
		{
			get
			{
				return iconWidthHeight;
			}
			set
			{
				iconWidthHeight = value;
				ComputeRectsAndSetupAllAtoms();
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
				SetupBackgroundAtom();
			}
		}

		private float BackgroundThickness
		{
			get
			{
				return backgroundThickness;
			}
			set
			{
				backgroundThickness = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		private Color ButtonColor
		{
			get
			{
				return buttonColor;
			}
			set
			{
				buttonColor = value;
				SetupButtonAtom();
			}
		}

		private Color ButtonTopBrightColor
		{
			get
			{
				return buttonTopBrightColor;
			}
			set
			{
				buttonTopBrightColor = value;
				SetupButtonTopBrightAtom();
			}
		}

		/// <summary>
		/// The incoming gradient's buffer is invalidated before it is stored. A null value just
		/// clears the reference.
		/// </summary>
		private UIGradient ButtonTopBrightGradient
		{
			get
			{
				return buttonTopBrightGradient.GetValue();
			}
			set
			{
				if (value != null)
				{
					value.InvalidateBufferContent();
				}
				buttonTopBrightGradient.SetValue(value);
				SetupButtonTopBrightAtom();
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
				SetupBorderAtom();
			}
		}

		private UIGradient BorderGradient
		{
			get
			{
				return borderGradient.GetValue();
			}
			set
			{
				if (value != null)
				{
					value.InvalidateBufferContent();
				}
				borderGradient.SetValue(value);
				SetupBorderAtom();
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
				ComputeRectsAndSetupAllAtoms();
			}
		}

		private Color ButtonHighlightColor
		{
			get
			{
				return buttonHighlightColor;
			}
			set
			{
				buttonHighlightColor = value;
				SetupButtonHighlightAtom();
			}
		}

		private UIGradient ButtonHighlightGradient
		{
			get
			{
				return buttonHighlightGradient.GetValue();
			}
			set
			{
				if (value != null)
				{
					value.InvalidateBufferContent();
				}
				buttonHighlightGradient.SetValue(value);
				SetupButtonHighlightAtom();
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
				SetupBackgroundHighlightAtom();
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
				if (value != null)
				{
					value.InvalidateBufferContent();
				}
				backgroundHighlightGradient.SetValue(value);
				SetupBackgroundHighlightAtom();
			}
		}

		private float BackgroundHighlightThickness
		{
			get
			{
				return backgroundHighlightThickness;
			}
			set
			{
				backgroundHighlightThickness = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		private float IconWidth
		{
			get
			{
				return iconWidthHeight.x;
			}
			set
			{
				iconWidthHeight.x = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		private float IconHeight
		{
			get
			{
				return iconWidthHeight.y;
			}
			set
			{
				iconWidthHeight.y = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		private float Margin
		{
			get
			{
				return margin;
			}
			set
			{
				margin = value;
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// All four gradient buffers are invalidated after an inspector edit. Rects and atoms are
		/// rebuilt only when a widget is bound, because the setup methods read it.
		/// </summary>
		public void OnValidate()
		{
			if (BackgroundHighlightGradient != null)
			{
				BackgroundHighlightGradient.InvalidateBufferContent();
			}
			if (BorderGradient != null)
			{
				BorderGradient.InvalidateBufferContent();
			}
			if (ButtonHighlightGradient != null)
			{
				ButtonHighlightGradient.InvalidateBufferContent();
			}
			if (ButtonTopBrightGradient != null)
			{
				ButtonTopBrightGradient.InvalidateBufferContent();
			}
			if (widget != null)
			{
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// Layout is computed at once from the new widget's local rect, so the atom data is current
		/// before the first Render.
		/// </summary>
		public void Bind(UIWidget value)
		{
			widget = value;
			ComputeRectsAndSetupAllAtoms();
		}

		/// <summary>
		/// The atoms are kept. Freeing them is left to DeallocateAtoms.
		/// </summary>
		public void Unbind()
		{
			widget = null;
			iconResolvedMaterial = null;
		}

		/// <summary>
		/// Six circle atoms and one rect atom are allocated from their type-specific containers.
		/// </summary>
		public void AllocateAtoms()
		{
			backgroundHighlightAtomId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			backgroundAtomId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			buttonAtomId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			borderAtomId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			buttonTopBrightAtomId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			buttonHighlightAtomId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			iconAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
		}

		public void DeallocateAtoms()
		{
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref backgroundHighlightAtomId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref backgroundAtomId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref buttonAtomId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref borderAtomId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref buttonTopBrightAtomId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref buttonHighlightAtomId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref iconAtomId);
		}

		/// <summary>
		/// Both flags are ignored, and every rect and atom is rebuilt.
		/// </summary>
		public void OnUITransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged)
		{
			ComputeRectsAndSetupAllAtoms();
		}

		/// <summary>
		/// A visibility change matters because SetupIconAtom requests the full texture asset when
		/// the widget is globally visible, and only its size otherwise.
		/// </summary>
		public void OnUITransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
		{
			ComputeRectsAndSetupAllAtoms();
		}

		/// <summary>
		/// Layers are drawn back to front. The icon comes before the button highlight, so the
		/// highlight overlays it. Both highlight layers are skipped when their alpha is at most
		/// float.Epsilon.
		/// </summary>
		public void Render(UIPrimitiveDrawer drawer)
		{
			if (backgroundHighlightColor.a > float.Epsilon)
			{
				drawer.Circle(ref backgroundHighlightAtomId);
			}
			drawer.Circle(ref backgroundAtomId);
			drawer.Circle(ref buttonAtomId);
			drawer.Circle(ref borderAtomId);
			drawer.Circle(ref buttonTopBrightAtomId);
			drawer.Rect(ref iconAtomId, iconTexture, iconResolvedMaterial);
			if (buttonHighlightColor.a > float.Epsilon)
			{
				drawer.Circle(ref buttonHighlightAtomId);
			}
		}

		/// <summary>
		/// Take a 100x100 local rect at the origin with margin 2, background-highlight thickness 2,
		/// background thickness 2 and a 32x32 icon. The highlight rect spans 2 to 98, the
		/// background spans 4 to 96 and the button spans 6 to 94 (88 wide). The icon inset is
		/// (88-32)/2 = 28, giving 34 to 66. When the icon is larger than the button the inset is
		/// negative, so the icon spreads past the button while staying centered.
		/// </summary>
		private void ComputeRectsAndSetupAllAtoms()
		{
			backgroundHighlightRect = widget.UITransform.LocalRect;
			backgroundHighlightRect.xMin += margin;
			backgroundHighlightRect.xMax -= margin;
			backgroundHighlightRect.yMin += margin;
			backgroundHighlightRect.yMax -= margin;
			backgroundRect = backgroundHighlightRect;
			backgroundRect.xMin += backgroundHighlightThickness;
			backgroundRect.xMax -= backgroundHighlightThickness;
			backgroundRect.yMin += backgroundHighlightThickness;
			backgroundRect.yMax -= backgroundHighlightThickness;
			buttonRect = backgroundRect;
			buttonRect.xMin += backgroundThickness;
			buttonRect.xMax -= backgroundThickness;
			buttonRect.yMin += backgroundThickness;
			buttonRect.yMax -= backgroundThickness;
			iconRect = buttonRect;
			iconRect.xMin += (buttonRect.width - iconWidthHeight.x) * 0.5f;
			iconRect.xMax -= (buttonRect.width - iconWidthHeight.x) * 0.5f;
			iconRect.yMin += (buttonRect.height - iconWidthHeight.y) * 0.5f;
			iconRect.yMax -= (buttonRect.height - iconWidthHeight.y) * 0.5f;
			SetupAllAtoms();
		}

		/// <summary>
		/// The order here does not affect drawing, which is set only by Render.
		/// </summary>
		private void SetupAllAtoms()
		{
			SetupBackgroundHighlightAtom();
			SetupBackgroundAtom();
			SetupButtonAtom();
			SetupBorderAtom();
			SetupButtonTopBrightAtom();
			SetupButtonHighlightAtom();
			SetupIconAtom();
		}

		private void SetupBackgroundHighlightAtom()
		{
			// GradientId is the gradient atom's index, or -1 when no gradient is set. The stroke
			// width equals the highlight thickness, so the ring fills the gap between this rect
			// and the background rect.
			UIPrimitiveCircleData data = new UIPrimitiveCircleData
			{
				Color = backgroundHighlightColor,
				GradientId = ((BackgroundHighlightGradient != null) ? BackgroundHighlightGradient.GetAtomId().Index : (-1)),
				MaterialPropertyOverridesId = -1,
				Position = backgroundHighlightRect,
				StrokeWidth = backgroundHighlightThickness,
				Texcoords = UITexture.White.Coordinates,
				TransformId = widget.UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref backgroundHighlightAtomId, ref data);
		}

		private void SetupBackgroundAtom()
		{
			UIPrimitiveCircleData data = new UIPrimitiveCircleData
			{
				Color = backgroundColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = backgroundRect,
				StrokeWidth = backgroundThickness,
				Texcoords = UITexture.White.Coordinates,
				TransformId = widget.UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref backgroundAtomId, ref data);
		}

		private void SetupButtonAtom()
		{
			// The stroke width is -1 here and for the top-bright and button-highlight circles,
			// while the ring layers pass a thickness.
			UIPrimitiveCircleData data = new UIPrimitiveCircleData
			{
				Color = buttonColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = buttonRect,
				StrokeWidth = -1f,
				Texcoords = UITexture.White.Coordinates,
				TransformId = widget.UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref buttonAtomId, ref data);
		}

		private void SetupBorderAtom()
		{
			// The border uses the same buttonRect as the button and is queued after it, so its
			// ring sits on the button's edge.
			UIPrimitiveCircleData data = new UIPrimitiveCircleData
			{
				Color = borderColor,
				GradientId = ((BorderGradient != null) ? BorderGradient.GetAtomId().Index : (-1)),
				MaterialPropertyOverridesId = -1,
				Position = buttonRect,
				StrokeWidth = borderThickness,
				Texcoords = UITexture.White.Coordinates,
				TransformId = widget.UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref borderAtomId, ref data);
		}

		private void SetupButtonTopBrightAtom()
		{
			UIPrimitiveCircleData data = new UIPrimitiveCircleData
			{
				Color = buttonTopBrightColor,
				GradientId = ((ButtonTopBrightGradient != null) ? ButtonTopBrightGradient.GetAtomId().Index : (-1)),
				MaterialPropertyOverridesId = -1,
				Position = buttonRect,
				StrokeWidth = -1f,
				Texcoords = UITexture.White.Coordinates,
				TransformId = widget.UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref buttonTopBrightAtomId, ref data);
		}

		private void SetupButtonHighlightAtom()
		{
			UIPrimitiveCircleData data = new UIPrimitiveCircleData
			{
				Color = buttonHighlightColor,
				GradientId = ((ButtonHighlightGradient != null) ? ButtonHighlightGradient.GetAtomId().Index : (-1)),
				MaterialPropertyOverridesId = -1,
				Position = buttonRect,
				StrokeWidth = -1f,
				Texcoords = UITexture.White.Coordinates,
				TransformId = widget.UITransform.MatrixAtomId.Index,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref buttonHighlightAtomId, ref data);
		}

		private void SetupIconAtom()
		{
			// The material is resolved again on every call, so an edited material id takes effect
			// at the next rebuild.
			StaticString iconMaterialId = iconMaterial.Id;
			iconResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, default(UIBlendType), iconMaterialId);
			if (widget.TransformVisibleGlobally)
			{
				iconTexture.RequestAsset();
			}
			else
			{
				iconTexture.RequestSize();
			}
			UIPrimitiveRectData data = new UIPrimitiveRectData
			{
				Color = iconColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = iconRect,
				StrokeWidth = -1f,
				Texcoords = iconTexture.Coordinates,
				TransformId = widget.UITransform.MatrixAtomId.Index,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0u,
				TexTransform = AffineTransform2d.Identity
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref iconAtomId, ref data);
		}
	}
}
