/*
 * Draws a layered tile inside a UI transform: a background shape, a content shape inset from it,
 * an optional textured content overlay, an icon rectangle and an optional overlay, each drawn as a
 * circle, squircle or textured rect according to the chosen shape type. Style mutators go through
 * private property setters, which store the value and rebuild only the atoms that value feeds.
 * Geometry lives in three cached rects computed by ComputeRectsAndSetupAllAtoms, so a change to
 * margin, thickness or image placement recomputes them before atoms are rebuilt. AllocateAtoms
 * allocates atoms for all three shape families up front, so changing shape needs no reallocation.
 */
using System;
using System.Runtime.CompilerServices;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;
using UnityEngine.Serialization;

namespace Cyrotor.Mercury.UI
{
	[ExecuteInEditMode]
	public class TechnologyUnlockWidget : UIWidget
	{
		/// <summary>
		/// Each entry binds a style identifier to a getter that reads the backing field and a
		/// setter that goes through the matching property, so a styled value triggers the same atom
		/// rebuilds as an assignment from code.
		/// </summary>
		private static class Mutators
		{
			/// <summary>
			/// The enum travels as an int; the setter casts it back and, through Shape, rebuilds
			/// atoms only when the value actually changes.
			/// </summary>
			public static readonly MutatorSet<TechnologyUnlockWidget, int> ShapeType = new MutatorSet<TechnologyUnlockWidget, int>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.ShapeType, (TechnologyUnlockWidget t) => (int)t.shapeType, delegate(TechnologyUnlockWidget t, int x)
			{
				t.Shape = (ShapeType)x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, UITexture> Shape = new MutatorSet<TechnologyUnlockWidget, UITexture>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.Shape, (TechnologyUnlockWidget t) => t.CustomShape, delegate(TechnologyUnlockWidget t, UITexture x)
			{
				t.CustomShape = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, UITexture> ShapeOverlay = new MutatorSet<TechnologyUnlockWidget, UITexture>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.ShapeOverlay, (TechnologyUnlockWidget t) => t.CustomShapeOverlay, delegate(TechnologyUnlockWidget t, UITexture x)
			{
				t.CustomShapeOverlay = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, float> ShapeMargin = new MutatorSet<TechnologyUnlockWidget, float>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.ShapeMargin, (TechnologyUnlockWidget t) => t.shapeMargin, delegate(TechnologyUnlockWidget t, float x)
			{
				t.ShapeMargin = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, Color> BackgroundColor = new MutatorSet<TechnologyUnlockWidget, Color>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.BackgroundColor, (TechnologyUnlockWidget t) => t.backgroundColor, delegate(TechnologyUnlockWidget t, Color x)
			{
				t.BackgroundColor = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, float> BackgroundThickness = new MutatorSet<TechnologyUnlockWidget, float>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.BackgroundThickness, (TechnologyUnlockWidget t) => t.backgroundThickness, delegate(TechnologyUnlockWidget t, float x)
			{
				t.BackgroundThickness = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, Color> ContentColor = new MutatorSet<TechnologyUnlockWidget, Color>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.ContentColor, (TechnologyUnlockWidget t) => t.contentColor, delegate(TechnologyUnlockWidget t, Color x)
			{
				t.ContentColor = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, Color> ContentOverlayColor = new MutatorSet<TechnologyUnlockWidget, Color>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.ContentOverlayColor, (TechnologyUnlockWidget t) => t.contentOverlayColor, delegate(TechnologyUnlockWidget t, Color x)
			{
				t.ContentOverlayColor = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, UITexture> IconTexture = new MutatorSet<TechnologyUnlockWidget, UITexture>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.IconTexture, (TechnologyUnlockWidget t) => t.icon, delegate(TechnologyUnlockWidget t, UITexture x)
			{
				t.Icon = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, Color> IconColor = new MutatorSet<TechnologyUnlockWidget, Color>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.IconColor, (TechnologyUnlockWidget t) => t.iconColor, delegate(TechnologyUnlockWidget t, Color x)
			{
				t.IconColor = x;
			});

			/// <summary>
			/// Width and height are styled separately, and each setter builds a new ImageSize that
			/// keeps the other component: styling width 32 onto a 0x0 size gives 32x0, which is no
			/// longer zero, so the icon is centered 32 wide with zero height.
			/// </summary>
			public static readonly MutatorSet<TechnologyUnlockWidget, float> IconWidth = new MutatorSet<TechnologyUnlockWidget, float>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.IconWidth, (TechnologyUnlockWidget t) => t.imageSize.x, delegate(TechnologyUnlockWidget t, float x)
			{
				t.ImageSize = new Vector2(x, t.imageSize.y);
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, float> IconHeight = new MutatorSet<TechnologyUnlockWidget, float>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.IconHeight, (TechnologyUnlockWidget t) => t.imageSize.y, delegate(TechnologyUnlockWidget t, float x)
			{
				t.ImageSize = new Vector2(t.imageSize.x, x);
			});

			/// <summary>
			/// Uses the generic bottom anchor identifier rather than one from the helpers set, and
			/// maps it to the icon's vertical offset.
			/// </summary>
			public static readonly MutatorSet<TechnologyUnlockWidget, float> BottomAnchorOffset = new MutatorSet<TechnologyUnlockWidget, float>(Cyrotor.UI.Styles.ItemIdentifiers.BottomAnchorOffset, (TechnologyUnlockWidget t) => t.imageBottomOffset, delegate(TechnologyUnlockWidget t, float x)
			{
				t.ImageBottomOffset = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, Color> OverlayColor = new MutatorSet<TechnologyUnlockWidget, Color>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.OverlayColor, (TechnologyUnlockWidget t) => t.overlayColor, delegate(TechnologyUnlockWidget t, Color x)
			{
				t.OverlayColor = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, UIGradient> OverlayGradient = new MutatorSet<TechnologyUnlockWidget, UIGradient>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.OverlayGradient, (TechnologyUnlockWidget t) => t.OverlayGradient, delegate(TechnologyUnlockWidget t, UIGradient x)
			{
				t.OverlayGradient = x;
			});

			public static readonly MutatorSet<TechnologyUnlockWidget, float> CornerRadius = new MutatorSet<TechnologyUnlockWidget, float>(Cyrotor.Mercury.UI.Helpers.StyleItemIdentifiers.CornerRadius, (TechnologyUnlockWidget t) => t.squircleCornerRadius, delegate(TechnologyUnlockWidget t, float x)
			{
				t.SquircleCornerRadius = x;
			});
		}

		/// <summary>
		/// Chooses which primitive family Render draws and which atoms SetupAllAtoms refreshes;
		/// Custom draws textured rects sampled from customShape.
		/// </summary>
		public enum ShapeType
		{
			Round,
			Squircle,
			Custom
		}

		[Header("Shape")]
		[SerializeField]
		private ShapeType shapeType = ShapeType.Custom;

		[SerializeField]
		private UITexture customShape;

		/// <summary>
		/// Used for every custom-shape rect and the content overlay; it is read only in Render, so
		/// changing it needs no atom rebuild.
		/// </summary>
		[SerializeField]
		[UIMaterialId(UIPrimitiveType.Rect)]
		private UIMaterialId customShapeMaterial;

		[SerializeField]
		private UITexture customShapeOverlay = UITexture.None;

		/// <summary>
		/// Inset applied to every side of the local rect to form backgroundRect; a margin of 4 on a
		/// 0..100 rect gives 4..96.
		/// </summary>
		[SerializeField]
		[Tooltip("Margin around the Shape. Used to fit to the Image asset.")]
		private float shapeMargin;

		[Header("Background")]
		[SerializeField]
		private Color backgroundColor = new Color(47f, 47f, 64f, 128f);

		/// <summary>
		/// Further inset of contentRect inside backgroundRect; with a margin of 4 and thickness 1
		/// the content spans 5..95, leaving a 1-unit band of background around it.
		/// </summary>
		[SerializeField]
		private float backgroundThickness = 1f;

		[Header("Content")]
		[SerializeField]
		private Color contentColor = new Color(47f, 47f, 64f, 255f);

		[SerializeField]
		private Color contentOverlayColor = new Color(0f, 0f, 0f, 150f);

		[SerializeField]
		private UITexture icon;

		[SerializeField]
		[UIMaterialId(UIPrimitiveType.Rect)]
		private UIMaterialId iconMaterial;

		[SerializeField]
		private Color iconColor = Color.white;

		/// <summary>
		/// A zero vector makes the icon cover the whole local rect, ignoring margin and thickness;
		/// any other size is centered in that rect.
		/// </summary>
		[SerializeField]
		[Tooltip("If null, the Image will cover the full UITransform")]
		private Vector2 imageSize = Vector2.zero;

		/// <summary>
		/// Moves the icon rect by this amount toward smaller y without changing its size.
		/// </summary>
		[SerializeField]
		private float imageBottomOffset;

		[Header("Overlay")]
		[SerializeField]
		private bool hasOverlay;

		[SerializeField]
		private Color overlayColor = Color.clear;

		/// <summary>
		/// Held as a reference and unwrapped by the OverlayGradient property; while it yields null,
		/// overlay atoms get a gradient id of -1.
		/// </summary>
		[SerializeField]
		private UIGradient.Reference overlayGradient;

		[Header("Specifics")]
		[SerializeField]
		private float squircleCornerRadius = 2f;

		/// <summary>
		/// One atom id per layer and shape family; all start Invalid until AllocateAtoms fills
		/// them, and Render uses only the current shape's ids plus the icon.
		/// </summary>
		private UIAtomId backgroundRectId = UIAtomId.Invalid;

		private UIAtomId backgroundCircleId = UIAtomId.Invalid;

		private UIAtomId backgroundSquircleId = UIAtomId.Invalid;

		private UIAtomId contentRectId = UIAtomId.Invalid;

		private UIAtomId contentOverlayRectId = UIAtomId.Invalid;

		private UIAtomId contentCircleId = UIAtomId.Invalid;

		private UIAtomId contentSquircleId = UIAtomId.Invalid;

		private UIAtomId iconRectId = UIAtomId.Invalid;

		private UIAtomId overlayRectId = UIAtomId.Invalid;

		private UIAtomId overlayCircleId = UIAtomId.Invalid;

		private UIAtomId overlaySquircleId = UIAtomId.Invalid;

		/// <summary>
		/// Cached geometry written by ComputeRectsAndSetupAllAtoms and read by every Setup method;
		/// contentRect positions the content, content overlay and overlay atoms alike.
		/// </summary>
		private Rect backgroundRect;

		private Rect contentRect;

		private Rect imageRect;

		/// <summary>
		/// Read only by Render, so toggling it changes what is drawn without rebuilding any atom.
		/// </summary>
		public bool HasOverlay
		{
			get
			{
				return hasOverlay;
			}
			set
			{
				hasOverlay = value;
			}
		}

		/// <summary>
		/// Writing through this reference bypasses the Icon setter, so no size request and no icon
		/// atom rebuild happen until SetupIconRectAtom runs again.
		/// </summary>
		public ref UITexture IconRef => ref icon;

		/// <summary>
		/// Rect geometry does not depend on the shape, so a change only re-runs SetupAllAtoms to
		/// fill the new family's atoms, which may hold old data until then.
		/// </summary>
		private ShapeType Shape
		{
			get
			{
				return shapeType;
			}
			set
			{
				if (shapeType != value)
				{
					shapeType = value;
					SetupAllAtoms();
				}
			}
		}

		/// <summary>
		/// No equality check: every assignment rebuilds the background, content and overlay rect
		/// atoms, even when the shape is not Custom, in which case those atoms get white texcoords.
		/// </summary>
		private UITexture CustomShape
		{
			get
			{
				return customShape;
			}
			set
			{
				customShape = value;
				SetupBackgroundRectAtom();
				SetupContentRectAtom();
				SetupOverlayRectAtom();
			}
		}

		/// <summary>
		/// Only the content overlay atom samples this texture, so only that atom is rebuilt; there
		/// is no equality check.
		/// </summary>
		private UITexture CustomShapeOverlay
		{
			get
			{
				return customShapeOverlay;
			}
			set
			{
				customShapeOverlay = value;
				SetupContentOverlayRectAtom();
			}
		}

		/// <summary>
		/// The margin feeds the cached rects, so the setter recomputes them before rebuilding
		/// atoms; Approximately skips near-equal floats.
		/// </summary>
		private float ShapeMargin
		{
			get
			{
				return shapeMargin;
			}
			set
			{
				if (!Mathf.Approximately(shapeMargin, value))
				{
					shapeMargin = value;
					ComputeRectsAndSetupAllAtoms();
				}
			}
		}

		/// <summary>
		/// A color change touches only the background layer of the current shape.
		/// </summary>
		private Color BackgroundColor
		{
			get
			{
				return backgroundColor;
			}
			set
			{
				if (backgroundColor != value)
				{
					backgroundColor = value;
					SetupBackgroundAtom();
				}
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
				if (!Mathf.Approximately(backgroundThickness, value))
				{
					backgroundThickness = value;
					ComputeRectsAndSetupAllAtoms();
				}
			}
		}

		/// <summary>
		/// For Custom, SetupContentAtom also rebuilds the content overlay rect.
		/// </summary>
		private Color ContentColor
		{
			get
			{
				return contentColor;
			}
			set
			{
				if (contentColor != value)
				{
					contentColor = value;
					SetupContentAtom();
				}
			}
		}

		private Color ContentOverlayColor
		{
			get
			{
				return contentOverlayColor;
			}
			set
			{
				contentOverlayColor = value;
				SetupContentOverlayRectAtom();
			}
		}

		private UITexture Icon
		{
			get
			{
				return icon;
			}
			set
			{
				// The icon atom copies icon.Coordinates, so it is rebuilt after every assignment,
				// equal or not.
				icon = value;
				icon.RequestSize();
				SetupIconRectAtom();
			}
		}

		private Color IconColor
		{
			get
			{
				return iconColor;
			}
			set
			{
				if (iconColor != value)
				{
					iconColor = value;
					SetupIconRectAtom();
				}
			}
		}

		/// <summary>
		/// Both styled width and height land here; an exact vector comparison decides whether to
		/// recompute the rects.
		/// </summary>
		private Vector2 ImageSize
		{
			get
			{
				return imageSize;
			}
			set
			{
				if (imageSize != value)
				{
					imageSize = value;
					ComputeRectsAndSetupAllAtoms();
				}
			}
		}

		private float ImageBottomOffset
		{
			get
			{
				return imageBottomOffset;
			}
			set
			{
				if (!Mathf.Approximately(imageBottomOffset, value))
				{
					imageBottomOffset = value;
					ComputeRectsAndSetupAllAtoms();
				}
			}
		}

		private Color OverlayColor
		{
			get
			{
				return overlayColor;
			}
			set
			{
				// Rebuilds only the current shape's overlay atom, with no equality check.
				overlayColor = value;
				SetupOverlayAtoms();
			}
		}

		private UIGradient OverlayGradient
		{
			get
			{
				return overlayGradient.GetValue();
			}
			set
			{
				// The incoming gradient's buffer is invalidated before it is stored; the overlay
				// atoms then read its atom id through the getter, or -1 if it is null.
				value?.InvalidateBufferContent();
				overlayGradient.SetValue(value);
				SetupOverlayAtoms();
			}
		}

		private float SquircleCornerRadius
		{
			get
			{
				return squircleCornerRadius;
			}
			set
			{
				if (!Mathf.Approximately(squircleCornerRadius, value))
				{
					squircleCornerRadius = value;
					// Only squircle atoms use the radius, so other shapes skip the rebuild;
					// switching to Squircle later runs SetupAllAtoms, which reads the stored
					// radius.
					if (shapeType == ShapeType.Squircle)
					{
						SetupBackgroundSquircleAtom();
						SetupContentSquircleAtom();
					}
				}
			}
		}

		/// <summary>
		/// The Icon setter rebuilds the icon atom before the material is stored; this order works
		/// because Render reads iconMaterial at draw time. This overload wraps the name in a new
		/// UIMaterialId on each call.
		/// </summary>
		public void SetIcon(UITexture icon, string material)
		{
			Icon = icon;
			iconMaterial = new UIMaterialId(material);
		}

		public void SetIcon(UITexture icon, UIMaterialId material)
		{
			Icon = icon;
			iconMaterial = material;
		}

		/// <summary>
		/// Requests the sizes of all three textures before computing rects and filling atoms.
		/// </summary>
		protected override void Load()
		{
			base.Load();
			customShape.RequestSize();
			icon.RequestSize();
			customShapeOverlay.RequestSize();
			ComputeRectsAndSetupAllAtoms();
		}

		/// <summary>
		/// Once loaded, the widget invalidates the gradient buffer and rebuilds all geometry and
		/// atoms; before loading, Load does that work instead.
		/// </summary>
		protected override void OnValidate()
		{
			base.OnValidate();
			if (Loaded)
			{
				OverlayGradient?.InvalidateBufferContent();
				ComputeRectsAndSetupAllAtoms();
			}
		}

		/// <summary>
		/// All eleven atoms are allocated whatever the current shape, so switching shape only needs
		/// SetupAllAtoms; the final call fills the current shape's atoms and the icon right away.
		/// </summary>
		protected override void AllocateAtoms()
		{
			backgroundRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			contentRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			contentOverlayRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			iconRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			overlayRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
			backgroundCircleId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			contentCircleId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			overlayCircleId = UIAtomContainer<UIPrimitiveCircleData>.Allocate();
			backgroundSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			contentSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			overlaySquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
			ComputeRectsAndSetupAllAtoms();
		}

		/// <summary>
		/// Releases every id allocated above, each through the same container type it came from.
		/// </summary>
		protected override void DeallocateAtoms()
		{
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref backgroundRectId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref contentRectId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref contentOverlayRectId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref iconRectId);
			UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref overlayRectId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref backgroundCircleId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref contentCircleId);
			UIAtomContainer<UIPrimitiveCircleData>.Deallocate(ref overlayCircleId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref backgroundSquircleId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref contentSquircleId);
			UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref overlaySquircleId);
		}

		/// <summary>
		/// Does nothing until loaded. Layers are emitted background, content, content overlay
		/// (Custom with a defined overlay texture only), icon, then overlay when hasOverlay is set;
		/// circles and squircles take no texture, while custom rects sample customShape with
		/// customShapeMaterial.
		/// </summary>
		protected override void Render(UIPrimitiveDrawer drawer)
		{
			if (!Loaded)
			{
				return;
			}
			switch (shapeType)
			{
			case ShapeType.Round:
				drawer.Circle(ref backgroundCircleId);
				drawer.Circle(ref contentCircleId);
				break;
			case ShapeType.Squircle:
				drawer.Squircle(ref backgroundSquircleId);
				drawer.Squircle(ref contentSquircleId);
				break;
			case ShapeType.Custom:
				drawer.Rect(ref backgroundRectId, customShape, customShapeMaterial.Id);
				drawer.Rect(ref contentRectId, customShape, customShapeMaterial.Id);
				if (customShapeOverlay.IsDefined)
				{
					drawer.Rect(ref contentOverlayRectId, customShapeOverlay, customShapeMaterial.Id);
				}
				break;
			}
			// The icon is drawn for every shape type.
			drawer.Rect(ref iconRectId, icon, iconMaterial.Id);
			if (hasOverlay)
			{
				switch (shapeType)
				{
				case ShapeType.Round:
					drawer.Circle(ref overlayCircleId);
					break;
				case ShapeType.Squircle:
					drawer.Squircle(ref overlaySquircleId);
					break;
				case ShapeType.Custom:
					// The custom overlay reuses customShape as its texture, placed at contentRect.
					drawer.Rect(ref overlayRectId, customShape, customShapeMaterial.Id);
					break;
				}
			}
		}

		/// <summary>
		/// Registers every mutator declared in Mutators, sixteen in all, with the style system.
		/// </summary>
		[MutatorsProvider]
		private static void LoadStyles(MutatorsReceiver receiver)
		{
			receiver.Add(Mutators.ShapeType);
			receiver.Add(Mutators.Shape);
			receiver.Add(Mutators.ShapeOverlay);
			receiver.Add(Mutators.ShapeMargin);
			receiver.Add(Mutators.BackgroundColor);
			receiver.Add(Mutators.BackgroundThickness);
			receiver.Add(Mutators.ContentColor);
			receiver.Add(Mutators.ContentOverlayColor);
			receiver.Add(Mutators.IconTexture);
			receiver.Add(Mutators.IconColor);
			receiver.Add(Mutators.IconWidth);
			receiver.Add(Mutators.IconHeight);
			receiver.Add(Mutators.BottomAnchorOffset);
			receiver.Add(Mutators.OverlayColor);
			receiver.Add(Mutators.OverlayGradient);
			receiver.Add(Mutators.CornerRadius);
		}

		/// <summary>
		/// Margin insets each side of the local rect, then thickness insets again: a local rect of
		/// 0..100 with margin 4 and thickness 1 gives background 4..96 and content 5..95.
		/// </summary>
		private void ComputeRectsAndSetupAllAtoms()
		{
			backgroundRect = UITransform.LocalRect;
			backgroundRect.xMin += shapeMargin;
			backgroundRect.xMax -= shapeMargin;
			backgroundRect.yMin += shapeMargin;
			backgroundRect.yMax -= shapeMargin;
			contentRect = backgroundRect;
			contentRect.xMin += backgroundThickness;
			contentRect.xMax -= backgroundThickness;
			contentRect.yMin += backgroundThickness;
			contentRect.yMax -= backgroundThickness;
			// The icon starts from the full local rect; a nonzero imageSize centers it: x 0..100
			// with width 40 gives xMin 50 - 20 = 30 and xMax 70.
			imageRect = UITransform.LocalRect;
			if (imageSize != Vector2.zero)
			{
				imageRect.xMin = (imageRect.xMin + imageRect.xMax) * 0.5f - imageSize.x * 0.5f;
				imageRect.xMax = imageRect.xMin + imageSize.x;
				imageRect.yMin = (imageRect.yMin + imageRect.yMax) * 0.5f - imageSize.y * 0.5f;
				imageRect.yMax = imageRect.yMin + imageSize.y;
			}
			// Moving yMin alone would stretch the rect, so the height is saved and restored, which
			// shifts yMax as well: y 0..100 with offset 10 becomes -10..90.
			float height = imageRect.height;
			imageRect.yMin -= imageBottomOffset;
			imageRect.height = height;
			SetupAllAtoms();
		}

		/// <summary>
		/// Refreshes only the current shape's layer atoms plus the icon; the other families keep
		/// whatever they last held, which is why Shape's setter calls this method.
		/// </summary>
		private void SetupAllAtoms()
		{
			switch (shapeType)
			{
			case ShapeType.Round:
				SetupBackgroundCircleAtom();
				SetupContentCircleAtom();
				SetupOverlayCircleAtom();
				break;
			case ShapeType.Squircle:
				SetupBackgroundSquircleAtom();
				SetupContentSquircleAtom();
				SetupOverlaySquircleAtom();
				break;
			case ShapeType.Custom:
				SetupBackgroundRectAtom();
				SetupContentRectAtom();
				SetupContentOverlayRectAtom();
				SetupOverlayRectAtom();
				break;
			}
			SetupIconRectAtom();
		}

		private void SetupBackgroundAtom()
		{
			switch (shapeType)
			{
			case ShapeType.Round:
				SetupBackgroundCircleAtom();
				break;
			case ShapeType.Squircle:
				SetupBackgroundSquircleAtom();
				break;
			case ShapeType.Custom:
				SetupBackgroundRectAtom();
				break;
			}
		}

		private void SetupContentAtom()
		{
			switch (shapeType)
			{
			case ShapeType.Round:
				SetupContentCircleAtom();
				break;
			case ShapeType.Squircle:
				SetupContentSquircleAtom();
				break;
			case ShapeType.Custom:
				SetupContentRectAtom();
				SetupContentOverlayRectAtom();
				break;
			}
		}

		private void SetupOverlayAtoms()
		{
			switch (shapeType)
			{
			case ShapeType.Round:
				SetupOverlayCircleAtom();
				break;
			case ShapeType.Squircle:
				SetupOverlaySquircleAtom();
				break;
			case ShapeType.Custom:
				SetupOverlayRectAtom();
				break;
			}
		}

		/// <summary>
		/// Texcoords default to the white texture and switch to customShape's only for Custom,
		/// because the CustomShape setter reaches this method under any shape.
		/// </summary>
		private void SetupBackgroundRectAtom()
		{
			customShape.RequestAsset();
			UIPrimitiveRectData value = new UIPrimitiveRectData
			{
				Color = backgroundColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = backgroundRect,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0u,
				TexTransform = AffineTransform2d.Identity,
				TransformId = UITransform.MatrixAtomId.Index,
				StrokeWidth = -1f,
				Texcoords = UITexture.White.Coordinates
			};
			if (shapeType == ShapeType.Custom)
			{
				value.Texcoords = customShape.Coordinates;
			}
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref backgroundRectId, ref value);
		}

		/// <summary>
		/// Fills backgroundRect with backgroundColor and white texcoords; the widget supplies no
		/// texture or material for circles.
		/// </summary>
		private void SetupBackgroundCircleAtom()
		{
			UIPrimitiveCircleData value = new UIPrimitiveCircleData
			{
				Color = backgroundColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = backgroundRect,
				StrokeWidth = -1f,
				TexTransform = AffineTransform2d.Identity,
				TransformId = UITransform.MatrixAtomId.Index,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref backgroundCircleId, ref value);
		}

		/// <summary>
		/// All four corner radiuses take squircleCornerRadius.
		/// </summary>
		private void SetupBackgroundSquircleAtom()
		{
			UIPrimitiveSquircleData value = new UIPrimitiveSquircleData
			{
				Color = backgroundColor,
				CornerRadiuses = new Vector4(squircleCornerRadius, squircleCornerRadius, squircleCornerRadius, squircleCornerRadius),
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = backgroundRect,
				StrokeWidth = -1f,
				TexTransform = AffineTransform2d.Identity,
				TransformId = UITransform.MatrixAtomId.Index,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref backgroundSquircleId, ref value);
		}

		private void SetupContentRectAtom()
		{
			customShape.RequestSize();
			UIPrimitiveRectData value = new UIPrimitiveRectData
			{
				Color = contentColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = contentRect,
				TexTransform = AffineTransform2d.Identity,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0u,
				TransformId = UITransform.MatrixAtomId.Index,
				StrokeWidth = -1f,
				Texcoords = UITexture.White.Coordinates
			};
			if (shapeType == ShapeType.Custom)
			{
				value.Texcoords = customShape.Coordinates;
			}
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref contentRectId, ref value);
		}

		/// <summary>
		/// Takes customShapeOverlay coordinates for Custom, but Render draws this atom only when
		/// that texture is defined.
		/// </summary>
		private void SetupContentOverlayRectAtom()
		{
			customShapeOverlay.RequestAsset();
			UIPrimitiveRectData value = new UIPrimitiveRectData
			{
				Color = contentOverlayColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = contentRect,
				TexTransform = AffineTransform2d.Identity,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0u,
				TransformId = UITransform.MatrixAtomId.Index,
				StrokeWidth = -1f,
				Texcoords = UITexture.White.Coordinates
			};
			if (shapeType == ShapeType.Custom)
			{
				value.Texcoords = customShapeOverlay.Coordinates;
			}
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref contentOverlayRectId, ref value);
		}

		private void SetupContentCircleAtom()
		{
			UIPrimitiveCircleData value = new UIPrimitiveCircleData
			{
				Color = contentColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = contentRect,
				StrokeWidth = -1f,
				TexTransform = AffineTransform2d.Identity,
				TransformId = UITransform.MatrixAtomId.Index,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref contentCircleId, ref value);
		}

		private void SetupContentSquircleAtom()
		{
			UIPrimitiveSquircleData value = new UIPrimitiveSquircleData
			{
				Color = contentColor,
				CornerRadiuses = new Vector4(squircleCornerRadius, squircleCornerRadius, squircleCornerRadius, squircleCornerRadius),
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = contentRect,
				StrokeWidth = -1f,
				TexTransform = AffineTransform2d.Identity,
				TransformId = UITransform.MatrixAtomId.Index,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref contentSquircleId, ref value);
		}

		/// <summary>
		/// Unlike the shape rects, texcoords always come from the icon texture, whatever the shape,
		/// and the position is imageRect.
		/// </summary>
		private void SetupIconRectAtom()
		{
			icon.RequestSize();
			UIPrimitiveRectData value = new UIPrimitiveRectData
			{
				Color = iconColor,
				GradientId = -1,
				MaterialPropertyOverridesId = -1,
				Position = imageRect,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0u,
				TexTransform = AffineTransform2d.Identity,
				TransformId = UITransform.MatrixAtomId.Index,
				Texcoords = icon.Coordinates,
				StrokeWidth = -1f
			};
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref iconRectId, ref value);
		}

		/// <summary>
		/// The overlay sits on contentRect, not backgroundRect, and takes its gradient id from
		/// OverlayGradient, or -1 when none is set.
		/// </summary>
		private void SetupOverlayRectAtom()
		{
			customShape.RequestSize();
			UIPrimitiveRectData value = new UIPrimitiveRectData
			{
				Color = overlayColor,
				GradientId = OverlayGradient?.GetAtomId().Index ?? (-1),
				MaterialPropertyOverridesId = -1,
				Position = contentRect,
				TexTransform = AffineTransform2d.Identity,
				TexSlicingSize = RectMargins.None,
				TexSlicingUvs = RectMargins.None,
				Flags = 0u,
				TransformId = UITransform.MatrixAtomId.Index,
				StrokeWidth = -1f,
				Texcoords = UITexture.White.Coordinates
			};
			if (shapeType == ShapeType.Custom)
			{
				value.Texcoords = customShape.Coordinates;
			}
			UIAtomContainer<UIPrimitiveRectData>.SetData(ref overlayRectId, ref value);
		}

		private void SetupOverlayCircleAtom()
		{
			UIPrimitiveCircleData value = new UIPrimitiveCircleData
			{
				Color = overlayColor,
				GradientId = OverlayGradient?.GetAtomId().Index ?? (-1),
				MaterialPropertyOverridesId = -1,
				Position = contentRect,
				StrokeWidth = -1f,
				TexTransform = AffineTransform2d.Identity,
				TransformId = UITransform.MatrixAtomId.Index,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveCircleData>.SetData(ref overlayCircleId, ref value);
		}

		/// <summary>
		/// Uses the same four equal radiuses as the other squircles, written as a scaled
		/// Vector4.one.
		/// </summary>
		private void SetupOverlaySquircleAtom()
		{
			UIPrimitiveSquircleData value = new UIPrimitiveSquircleData
			{
				Color = overlayColor,
				CornerRadiuses = squircleCornerRadius * Vector4.one,
				GradientId = OverlayGradient?.GetAtomId().Index ?? (-1),
				MaterialPropertyOverridesId = -1,
				Position = contentRect,
				StrokeWidth = -1f,
				TexTransform = AffineTransform2d.Identity,
				TransformId = UITransform.MatrixAtomId.Index,
				Texcoords = UITexture.White.Coordinates
			};
			UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref overlaySquircleId, ref value);
		}
	}
}
