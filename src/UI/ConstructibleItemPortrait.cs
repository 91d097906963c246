/*
 * Draws a constructible item's portrait as a stack of GPU primitive atoms: an optional glow, a
 * background, border, highlight and content layers, and the item's image on top.
 * Refresh(definition) picks a shape texture by definition type. With a shape, the middle layers
 * are textured rects nested inside each other; without one, they are squircles. Each Render
 * recomputes the nested rects from the transform's local rect, rewrites every active atom, then
 * issues draw calls in a fixed order and skips layers whose flags mark them as invisible. Property
 * setters, called directly or through style mutators, rewrite only the atoms of the layer they
 * affect, and the atom ids are allocated and released in matching pairs through static containers.
 */
#region Usings

using System;
using Cyrotor.Graphics.Styles;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles.Scene;

using UnityEngine;

#endregion


namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// ExecuteInEditMode lets Unity run this component's callbacks outside play mode, so the
    /// portrait renders in the editor and inspector edits reach OnValidate once the widget is
    /// loaded.
    /// </summary>
    [ExecuteInEditMode]
    public class ConstructibleItemPortrait : UIWidget
    {
        #region Fields

        // Shape
        [SerializeField, Header("Shape")]
        private UITexture extensionShape = UITexture.None;
        /// <summary>
        /// Used as the shape for unit definitions. RefreshStyle also compares the active shape
        /// against it to choose the Unit style tag.
        /// </summary>
        [SerializeField]
        private UITexture unitShape = UITexture.None;
        /// <summary>
        /// Runtime choice between shape mode and squircle mode. It is not serialized, so after
        /// loading it stays UITexture.None, which means squircle mode, until Refresh or OnValidate
        /// assigns it.
        /// </summary>
        [NonSerialized]
        private UITexture shape = UITexture.None;
        [SerializeField]
        private float shapeFakeMargin = 2;

        // Background
        [SerializeField, Header("Background")]
        private Color backgroundColor = Color.white;
        /// <summary>
        /// Besides the background, every squircle-mode border, highlight and content layer reuses
        /// this radius, so one value rounds all of them. Only the glow has its own radius.
        /// </summary>
        [SerializeField]
        private float backgroundCornerRadius = 8;
        /// <summary>
        /// Inset applied on every side of the fitted outer border rect. A value of 3 shrinks that
        /// rect's width and height by 6 each, leaving a background margin around the borders.
        /// </summary>
        [SerializeField]
        private float backgroundThickness = 3;

        // Border
        [SerializeField, Header("Outer Border")]
        private Color outerBorderColor = Color.white;
        /// <summary>
        /// Serves twice: as the stroke width of the outer border squircle, and as the inset from
        /// the outer border rect to the inner border rect in both modes.
        /// </summary>
        [SerializeField]
        private float outerBorderThickness = 3;

        /// <summary>
        /// Written into the same atom as innerBorderGradient, whose atom index goes into GradientId
        /// when a gradient is set.
        /// </summary>
        [SerializeField, Header("Inner Border")]
        private Color innerBorderColor = Color.white;
        /// <summary>
        /// Stroke width of the inner border squircle and the inset from the inner border rect to
        /// the content rect, so it also shrinks the content and the image.
        /// </summary>
        [SerializeField]
        private float innerBorderThickness = 2;

        // Highlight
        [SerializeField, Header("Highlight")]
        private float highlightThickness = 4;
        /// <summary>
        /// Its alpha is scaled by highlightAlphaMultiplier only in a local copy at setup time, so
        /// this stored value keeps its full alpha.
        /// </summary>
        [SerializeField]
        private Color highlightColor = Color.yellow;

        /// <summary>
        /// Grows the highlight rect outward on each side to form the outer highlight rect, and is
        /// the outer highlight squircle's stroke width.
        /// </summary>
        [SerializeField]
        private float outerHighlightThickness = 8;
        /// <summary>
        /// Scaled by the same highlightAlphaMultiplier as highlightColor, so one multiplier fades
        /// both highlight layers together.
        /// </summary>
        [SerializeField]
        private Color outerHighlightColor = Color.yellow;

        /// <summary>
        /// The Range attribute limits inspector edits to 0 to 1. At 0 both highlight layers are
        /// skipped; at 0.5 an opaque highlight colour is drawn at alpha 0.5.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float highlightAlphaMultiplier = 1;

        // Glow
        [SerializeField, Header("Glow")]
        private float glowThickness = 4;
        /// <summary>
        /// Applied to all four corners of the glow squircle, independently of the background
        /// radius.
        /// </summary>
        [SerializeField]
        private float glowCornerRadius = 16;

        // Content
        [SerializeField, Header("Content")]
        private Color contentColor = Color.white;
        /// <summary>
        /// Drawn only when contentBrightGradient is set, whatever its alpha.
        /// </summary>
        [SerializeField]
        private Color contentBrightColor = Color.white;

        // Constructible
        [SerializeField, Header("Constructible")]
        private UITexture constructibleTexture = UITexture.None;
        /// <summary>
        /// Tint of the item image. An alpha at or below float.Epsilon hides the image.
        /// </summary>
        [SerializeField]
        private Color constructibleColor = Color.white;

        // Atoms
        private UIAtomId glowSquircleId = UIAtomId.Invalid;

        /// <summary>
        /// Atom ids hold UIAtomId.Invalid until AllocateAtoms and are passed by reference to the
        /// container and drawer calls.
        /// </summary>
        private UIAtomId backgroundSquircleId = UIAtomId.Invalid;

        /// <summary>
        /// Rect variant of the outer border, used in shape mode. The squircle id next to it is used
        /// in squircle mode.
        /// </summary>
        private UIAtomId outerBorderRectId = UIAtomId.Invalid;
        private UIAtomId outerBorderSquircleId = UIAtomId.Invalid;

        /// <summary>
        /// Inner border pair. Both variants are positioned on innerBorderRect and carry the inner
        /// border gradient.
        /// </summary>
        private UIAtomId innerBorderRectId = UIAtomId.Invalid;
        private UIAtomId innerBorderSquircleId = UIAtomId.Invalid;

        /// <summary>
        /// Outer highlight pair, positioned on outerHighlightRect, which extends past the outer
        /// border rect by outerHighlightThickness on each side.
        /// </summary>
        private UIAtomId outerHighlightRectId = UIAtomId.Invalid;
        private UIAtomId outerHighlightSquircleId = UIAtomId.Invalid;

        /// <summary>
        /// Highlight pair, positioned on highlightRect, which always equals the outer border rect
        /// after the background inset.
        /// </summary>
        private UIAtomId highlightRectId = UIAtomId.Invalid;
        private UIAtomId highlightSquircleId = UIAtomId.Invalid;

        /// <summary>
        /// Content pair, positioned on contentRect, the smallest of the nested rects.
        /// </summary>
        private UIAtomId contentRectId = UIAtomId.Invalid;
        private UIAtomId contentSquircleId = UIAtomId.Invalid;

        /// <summary>
        /// Bright content pair. It shares contentRect with the content pair and is drawn right
        /// after it, so it lies on top.
        /// </summary>
        private UIAtomId contentBrightRectId = UIAtomId.Invalid;
        private UIAtomId contentBrightSquircleId = UIAtomId.Invalid;

        /// <summary>
        /// The item image is drawn only as a rect and has no squircle variant.
        /// </summary>
        private UIAtomId imageRectId = UIAtomId.Invalid;

        // Custom properties
        [SerializeField]
        [UIMaterialId(UIPrimitiveType.Rect)]
        private UIMaterialId shapeMaterial;
        /// <summary>
        /// Reference wrapper resolved through GetValue. When it resolves to a gradient, that
        /// gradient's atom index becomes the inner border GradientId; otherwise -1 is written.
        /// </summary>
        [SerializeField]
        private UIGradient.Reference innerBorderGradient;
        /// <summary>
        /// Has no field initializer, so without a serialized value it is 0, and
        /// SetupGlowSquircleAtom then skips the glow.
        /// </summary>
        [SerializeField, Range(0.0f, 1.0f)]
        private float glowAlphaMultiplier;
        /// <summary>
        /// The only source of colour for the glow, since the glow's base colour is white.
        /// </summary>
        [SerializeField]
        private UIGradient.Reference glowGradient;
        /// <summary>
        /// When this resolves to null the bright content layer is skipped in both modes.
        /// </summary>
        [SerializeField]
        private UIGradient.Reference contentBrightGradient;
        /// <summary>
        /// Material used only by the image draw call in Render. The border and content layers use
        /// shapeMaterial instead.
        /// </summary>
        [SerializeField]
        [UIMaterialId(UIPrimitiveType.Rect)]
        private UIMaterialId constructibleMaterial;
        /// <summary>
        /// Percent of the widget's full width, on a 0 to 100 scale because it is multiplied by 0.01
        /// before use.
        /// </summary>
        [SerializeField]
        private float constructibleLeftAnchorPercent;
        /// <summary>
        /// Percent of the widget's width taken from the image rect's right edge; together with the
        /// left anchor it also sets the image height.
        /// </summary>
        [SerializeField]
        private float constructibleRightAnchorPercent;
        /// <summary>
        /// Percent of the widget's height taken from the image rect's bottom edge, which moves the
        /// whole square image because its height is derived from its width.
        /// </summary>
        [SerializeField]
        private float constructibleBottomAnchorPercent;

        /// <summary>
        /// Private and without SerializeField, so Unity does not serialize it and it starts false
        /// on every load.
        /// </summary>
        private bool hideConstructibleImage;

        #endregion

        #region Debugging

        /// <summary>
        /// Read only in OnValidate while the widget is loaded. When both toggles are on,
        /// useUnitShape wins.
        /// </summary>
        [Header("Debugging")]
        [SerializeField]
        private bool useUnitShape;
        /// <summary>
        /// Takes effect only when useUnitShape is off.
        /// </summary>
        [SerializeField]
        private bool useExtensionShape;

        #endregion

        #region Cached Rects

        /// <summary>
        /// The cached rects are written by ComputeRectsAndSetupAllAtoms and read by the setup
        /// methods, so between a property change and the next Render they still hold the previous
        /// layout.
        /// </summary>
        private Rect outerBorderRect;
        /// <summary>
        /// The outer border rect shrunk by outerBorderThickness on each side.
        /// </summary>
        private Rect innerBorderRect;
        /// <summary>
        /// Square rect derived from contentRect and the three anchors; its height always equals its
        /// width.
        /// </summary>
        private Rect constructibleImageRect;
        /// <summary>
        /// The inner border rect shrunk by innerBorderThickness on each side.
        /// </summary>
        private Rect contentRect;
        private Rect levelRect;
        /// <summary>
        /// Same rect as outerBorderRect; in rect mode the highlight fills that whole area.
        /// </summary>
        private Rect highlightRect;
        /// <summary>
        /// The highlight rect grown by outerHighlightThickness on each side, so it can extend
        /// beyond the widget's local rect.
        /// </summary>
        private Rect outerHighlightRect;
        /// <summary>
        /// The local rect grown by glowThickness on each side, independent of the shape fit.
        /// </summary>
        private Rect glowRect;

        /// <summary>
        /// The skip flags are set by the setup methods and read by Render; true means no draw call
        /// is issued for that layer this frame.
        /// </summary>
        private bool skipGlowSquircle;

        /// <summary>
        /// Set when the background alpha is at or below float.Epsilon.
        /// </summary>
        private bool skipBackgroundSquircle;

        /// <summary>
        /// True when the image colour is transparent or the image is hidden.
        /// </summary>
        private bool skipConstructibleImage;

        /// <summary>
        /// Shared by the rect and squircle variants, so whichever of the two setup methods ran last
        /// decides.
        /// </summary>
        private bool skipOuterBorder;

        private bool skipInnerBorder;

        /// <summary>
        /// Depends only on contentColor alpha in both modes, since content is a fill with no
        /// thickness.
        /// </summary>
        private bool skipContent;

        /// <summary>
        /// Also true whenever no bright gradient is set.
        /// </summary>
        private bool skipContentBright;

        /// <summary>
        /// Depends only on the highlight alpha after the multiplier, never on thickness.
        /// </summary>
        private bool skipHighlight;

        /// <summary>
        /// Shares the highlight multiplier, so lowering HighlightAlphaMultiplier to 0 sets both
        /// highlight flags.
        /// </summary>
        private bool skipOuterHighlight;

        #endregion Cached Rects

        #region Properties

        /// <summary>
        /// Public access to the extension texture. Reading it does not tell whether it is the
        /// active shape; that is held in the runtime shape.
        /// </summary>
        public UITexture ExtensionShape
        {
            get
            {
                return this.extensionShape;
            }
            set
            {
                this.extensionShape = value;
                // Only the rect-mode atoms are rebuilt, and only when a shape is active. Changing
                // this texture does not reassign the current shape, which still takes the value
                // set by Refresh or OnValidate.
                this.SetupAllShapeAtomsIfNecessary();
            }
        }

        /// <summary>
        /// Also changes which tag RefreshStyle chooses the next time Refresh runs, because the
        /// comparison reads this property.
        /// </summary>
        public UITexture UnitShape
        {
            get
            {
                return this.unitShape;
            }
            set
            {
                this.unitShape = value;
                // Rebuilds nothing in squircle mode, since only rect atoms read the shape texture.
                this.SetupAllShapeAtomsIfNecessary();
            }
        }

        /// <summary>
        /// A change here triggers a full recompute. The margin is not currently read by the rect
        /// computation.
        /// </summary>
        public float ShapeFakeMargin
        {
            get
            {
                return shapeFakeMargin;
            }
            // The value is stored but the rect computation does not read it.
            set
            {
                // Approximate comparison avoids redundant atom rebuilds when style mutators
                // reapply a value that is equal in practice.
                if (!Mathf.Approximately(shapeFakeMargin, value))
                {
                    this.shapeFakeMargin = value;
                    // Recomputes every cached rect before rebuilding the atoms, unlike most
                    // setters, which rebuild one layer from the cached rects.
                    this.ComputeRectsAndSetupAllAtoms();
                }
            }
        }

        /// <summary>
        /// Colour setters rebuild only when the new colour differs, so repeated style applications
        /// with an unchanged colour cost nothing.
        /// </summary>
        public Color BackgroundColor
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
                    // The background atom reads UITransform.LocalRect directly rather than a
                    // cached rect, so this rebuild is complete on its own.
                    this.SetupBackgroundSquircleAtom();
                }
            }
        }

        /// <summary>
        /// Every squircle-mode layer uses this radius, but the setter rebuilds only the background
        /// atom; the others pick up the new radius when Render recomputes all atoms.
        /// </summary>
        public float BackgroundCornerRadius
        {
            get
            {
                return backgroundCornerRadius;
            }
            set
            {
                if (!Mathf.Approximately(backgroundCornerRadius, value))
                {
                    backgroundCornerRadius = value;
                    this.SetupBackgroundSquircleAtom();
                }
            }
        }

        /// <summary>
        /// The thickness insets the nested rects, which only ComputeRectsAndSetupAllAtoms
        /// recomputes. The background atom rebuilt here covers the local rect and reads neither
        /// value, so the visible change appears at the next Render.
        /// </summary>
        public float BackgroundThickness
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
                    this.SetupBackgroundSquircleAtom();
                }
            }
        }

        /// <summary>
        /// Rebuilds only the variant for the current mode; SetupOuterBorderAtom routes the call.
        /// </summary>
        public Color OuterBorderColor
        {
            get
            {
                return outerBorderColor;
            }
            set
            {
                if (outerBorderColor != value)
                {
                    outerBorderColor = value;
                    this.SetupOuterBorderAtom();
                }
            }
        }

        /// <summary>
        /// In squircle mode the new stroke width applies at once, while the inner border, content
        /// and image rects move inward only at the next Render.
        /// </summary>
        public float OuterBorderThickness
        {
            get
            {
                return outerBorderThickness;
            }
            set
            {
                if (!Mathf.Approximately(outerBorderThickness, value))
                {
                    outerBorderThickness = value;
                    this.SetupOuterBorderAtom();
                }
            }
        }

        /// <summary>
        /// Goes through the same mode routing as the other border setters.
        /// </summary>
        public Color InnerBorderColor
        {
            get
            {
                return innerBorderColor;
            }
            set
            {
                if (innerBorderColor != value)
                {
                    innerBorderColor = value;
                    this.SetupInnerBorderAtom();
                }
            }
        }

        /// <summary>
        /// The getter resolves the serialized reference each time, so it can return null.
        /// </summary>
        public UIGradient InnerBorderGradient
        {
            get
            {
                return innerBorderGradient.GetValue();
            }
            set
            {
                // The gradient's GPU buffer is invalidated before assignment so its current keys
                // are uploaded. Null is allowed and leaves the layer without a gradient.
                if (value != null)
                {
                    value.InvalidateBufferContent();
                }
                // Unlike the plain value setters, there is no equality check, so assigning the
                // same gradient still rebuilds the inner border atom.
                innerBorderGradient.SetValue(value);
                this.SetupInnerBorderAtom();
            }
        }

        /// <summary>
        /// Also moves the content and image rects inward, but only from the next Render, when the
        /// rects are recomputed.
        /// </summary>
        public float InnerBorderThickness
        {
            get
            {
                return innerBorderThickness;
            }
            set
            {
                if (!Mathf.Approximately(innerBorderThickness, value))
                {
                    innerBorderThickness = value;
                    this.SetupInnerBorderAtom();
                }
            }
        }

        /// <summary>
        /// Used only as the squircle stroke width; rect mode ignores it, because its highlight rect
        /// fills the outer border area.
        /// </summary>
        public float HighlightThickness
        {
            get
            {
                return highlightThickness;
            }
            set
            {
                if (!Mathf.Approximately(highlightThickness, value))
                {
                    highlightThickness = value;
                    this.SetupHighlightAtoms();
                }
            }
        }

        /// <summary>
        /// Stored at full alpha; the multiplier is applied when the atom is built.
        /// </summary>
        public Color HighlightColor
        {
            get
            {
                return highlightColor;
            }
            set
            {
                if (highlightColor != value)
                {
                    highlightColor = value;
                    this.SetupHighlightAtoms();
                }
            }
        }

        /// <summary>
        /// The stroke width changes at once in squircle mode, while the larger outer highlight rect
        /// follows at the next Render.
        /// </summary>
        public float OuterHighlightThickness
        {
            get
            {
                return outerHighlightThickness;
            }
            set
            {
                if (!Mathf.Approximately(outerHighlightThickness, value))
                {
                    outerHighlightThickness = value;
                    this.SetupOuterHighlightAtoms();
                }
            }
        }

        /// <summary>
        /// Rebuilds only the outer highlight; the inner highlight keeps its colour.
        /// </summary>
        public Color OuterHighlightColor
        {
            get
            {
                return outerHighlightColor;
            }
            set
            {
                if (outerHighlightColor != value)
                {
                    outerHighlightColor = value;
                    this.SetupOuterHighlightAtoms();
                }
            }
        }

        /// <summary>
        /// The multiplier scales the alpha of both the highlight and the outer highlight, so both
        /// atom sets are rebuilt.
        /// </summary>
        public float HighlightAlphaMultiplier
        {
            get
            {
                return highlightAlphaMultiplier;
            }
            set
            {
                if (!Mathf.Approximately(highlightAlphaMultiplier, value))
                {
                    highlightAlphaMultiplier = value;
                    this.SetupHighlightAtoms();
                    this.SetupOuterHighlightAtoms();
                }
            }
        }

        /// <summary>
        /// The glow rect itself is recomputed only in ComputeRectsAndSetupAllAtoms, so a new
        /// thickness appears fully at the next Render.
        /// </summary>
        public float GlowThickness
        {
            get
            {
                return glowThickness;
            }
            // Only the glow atom is rebuilt, and it still reads the cached glowRect.
            set
            {
                if (!Mathf.Approximately(glowThickness, value))
                {
                    glowThickness = value;
                    this.SetupGlowSquircleAtom();
                }
            }
        }

        /// <summary>
        /// Rebuilds the glow atom at once, because the radius is read straight from the field.
        /// </summary>
        public float GlowCornerRadius
        {
            get
            {
                return glowCornerRadius;
            }
            set
            {
                if (!Mathf.Approximately(glowCornerRadius, value))
                {
                    glowCornerRadius = value;
                    this.SetupGlowSquircleAtom();
                }
            }
        }

        /// <summary>
        /// Not registered in LoadStyles, so style rules cannot drive it; code, serialization or
        /// ToggleGlow set it.
        /// </summary>
        public float GlowAlphaMultiplier
        {
            get
            {
                return glowAlphaMultiplier;
            }
            set
            {
                if (!Mathf.Approximately(glowAlphaMultiplier, value))
                {
                    glowAlphaMultiplier = value;
                    this.SetupGlowSquircleAtom();
                }
            }
        }

        /// <summary>
        /// Null is allowed, and the glow then has GradientId -1.
        /// </summary>
        public UIGradient GlowGradient
        {
            get
            {
                return glowGradient.GetValue();
            }
            set
            {
                if (value != null)
                {
                    value.InvalidateBufferContent();
                }
                // Stored through the reference wrapper; the getter resolves the value back through
                // it.
                glowGradient.SetValue(value);
                this.SetupGlowSquircleAtom();
            }
        }

        /// <summary>
        /// Content is a fill, so only its alpha decides whether it is drawn.
        /// </summary>
        public Color ContentColor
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
                    this.SetupContentAtoms();
                }
            }
        }

        /// <summary>
        /// An opaque colour alone does not draw the layer; a gradient must also be set.
        /// </summary>
        public Color ContentBrightColor
        {
            get
            {
                return contentBrightColor;
            }
            set
            {
                if (contentBrightColor != value)
                {
                    contentBrightColor = value;
                    this.SetupContentBrightAtoms();
                }
            }
        }

        /// <summary>
        /// Assigning null disables the bright content layer in both modes.
        /// </summary>
        public UIGradient ContentBrightGradient
        {
            get
            {
                return contentBrightGradient.GetValue();
            }
            set
            {
                if (value != null)
                {
                    value.InvalidateBufferContent();
                }
                contentBrightGradient.SetValue(value);
                this.SetupContentBrightAtoms();
            }
        }

        /// <summary>
        /// Not registered in LoadStyles, so the image texture changes only through code or
        /// serialization.
        /// </summary>
        public UITexture ConstructibleTexture
        {
            get
            {
                return constructibleTexture;
            }
            // The texture is always reassigned without an equality check, and its size is
            // requested so texture coordinates become available.
            set
            {
                this.constructibleTexture = value;
                // Called on the stored texture before the atom is rebuilt, matching the
                // RequestSize call SetupImageRectAtom makes itself.
                this.constructibleTexture.RequestSize();
                this.SetupImageRectAtom();
            }
        }

        /// <summary>
        /// Alpha at or below float.Epsilon hides the image, like HideConstructibleImage does.
        /// </summary>
        public Color ConstructibleColor
        {
            get
            {
                return constructibleColor;
            }
            set
            {
                if (constructibleColor != value)
                {
                    constructibleColor = value;
                    this.SetupImageRectAtom();
                }
            }
        }

        /// <summary>
        /// The atom is rebuilt with the cached image rect, which only ComputeRectsAndSetupAllAtoms
        /// recomputes from the anchors, so the image moves at the next Render.
        /// </summary>
        public float ConstructibleLeftAnchorPercent
        {
            get
            {
                return constructibleLeftAnchorPercent;
            }
            set
            {
                if (!Mathf.Approximately(constructibleLeftAnchorPercent, value))
                {
                    constructibleLeftAnchorPercent = value;
                    this.SetupImageRectAtom();
                }
            }
        }

        /// <summary>
        /// Reduces the image width from the right and, because the image stays square, its height
        /// as well.
        /// </summary>
        public float ConstructibleRightAnchorPercent
        {
            get
            {
                return constructibleRightAnchorPercent;
            }
            set
            {
                if (!Mathf.Approximately(constructibleRightAnchorPercent, value))
                {
                    constructibleRightAnchorPercent = value;
                    this.SetupImageRectAtom();
                }
            }
        }

        /// <summary>
        /// Measured against the widget's height, while the left and right anchors use its width.
        /// </summary>
        public float ConstructibleBottomAnchorPercent
        {
            get
            {
                return constructibleBottomAnchorPercent;
            }
            set
            {
                if (!Mathf.Approximately(constructibleBottomAnchorPercent, value))
                {
                    constructibleBottomAnchorPercent = value;
                    this.SetupImageRectAtom();
                }
            }
        }

        /// <summary>
        /// Runtime-only visibility switch for the item image, independent of its colour.
        /// </summary>
        public bool HideConstructibleImage
        {
            get
            {
                return this.hideConstructibleImage;
            }
            set
            {
                if (this.hideConstructibleImage != value)
                {
                    this.hideConstructibleImage = value;
                    this.SetupImageRectAtom();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A defined shape switches every border, highlight and content layer from squircles to
        /// textured rects.
        /// </summary>
        private bool ShouldRenderShape
        {
            // Depends only on whether the runtime shape is defined, not on which texture it is.
            get
            {
                return this.shape.IsDefined;
            }
        }

        /// <summary>
        /// Extension, action and empire-wide participation definitions use the extension shape, and
        /// unit definitions use the unit shape. Any other definition, including null, keeps
        /// UITexture.None and falls back to squircle rendering. The style tags are refreshed
        /// afterward so style rules can react to the chosen shape.
        /// </summary>
        public void Refresh(ConstructibleDefinition constructibleDefinition)
        {
            // Cleared first so that a definition matching none of the checks falls back to
            // squircle mode rather than keeping an earlier shape.
            this.shape = UITexture.None;

            // The is checks are false for null, so a null definition ends in squircle mode.
            if (constructibleDefinition is ExtensionDistrictDefinition
                || constructibleDefinition is ConstructibleActionDefinition
                || constructibleDefinition is EmpireWideConstructionParticipationDefinition)
            {
                // Only the current serialized texture is copied; a later change to ExtensionShape
                // does not update this shape.
                this.shape = this.extensionShape;
            }
            else if (constructibleDefinition is UnitDefinition)
            {
                this.shape = this.unitShape;
            }

            // Called without arguments, so instant stays false.
            this.RefreshStyle();
        }

        /// <summary>
        /// This sets only the field and does not rebuild the glow atom. The change appears at the
        /// next Render, which recomputes all atoms.
        /// </summary>
        public void ToggleGlow(bool state)
        {
            // Only full on or full off is possible here; intermediate values come through
            // GlowAlphaMultiplier.
            this.glowAlphaMultiplier = state ? 1f : 0f;
        }

        #endregion

        #region UIWidget

        /// <summary>
        /// Adds nothing to the base load.
        /// </summary>
        protected override void Load()
        {
            base.Load();
        }

        /// <summary>
        /// Atoms are only valid after loading, so inspector edits made before load are ignored
        /// here.
        /// </summary>
        protected override void OnValidate()
        {
            // The base validation runs first, whatever the loaded state.
            base.OnValidate();

            // Only if already loaded
            if (!this.Loaded)
            {
                return;
            }

            // Rebuilds with the shape chosen before this validation; the debugging shape assigned
            // below is used from the next Render.
            this.ComputeRectsAndSetupAllAtoms();

            // The gradients are invalidated so inspector edits to their keys reach the GPU
            // buffers.
            this.InnerBorderGradient?.InvalidateBufferContent();
            // The null-conditional calls skip gradients that are not set.
            this.GlowGradient?.InvalidateBufferContent();
            this.ContentBrightGradient?.InvalidateBufferContent();

            // The debugging toggles override the shape chosen by Refresh. This runs after the
            // atoms are set up, so the new shape takes effect at the next Render.
            if (this.useUnitShape)
            {
                // Overrides whatever Refresh chose, in the editor as in development builds.
                this.shape = this.unitShape;
            }
            else if (this.useExtensionShape)
            {
                this.shape = this.extensionShape;
            }
            else
            {
                // With both toggles off, any validation while loaded resets the shape to None,
                // which drops Refresh's choice until Refresh runs again.
                this.shape = UITexture.None;
            }
        }

        /// <summary>
        /// One rect atom and one squircle atom are allocated per layer, because the shape can
        /// switch between texture and squircle mode at runtime without reallocating. The glow and
        /// background are always squircles, and the image is always a rect.
        /// </summary>
        protected override void AllocateAtoms()
        {
            // Allocation order mirrors DeallocateAtoms.
            this.glowSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();

            this.backgroundSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();

            // The rect and squircle variants of each layer are allocated together, so a mode
            // switch only changes which id gets data and draws.
            this.outerBorderRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.outerBorderSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();

            this.innerBorderRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.innerBorderSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();

            this.outerHighlightRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.outerHighlightSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();

            this.highlightRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.highlightSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();

            this.contentRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.contentSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();

            this.contentBrightRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.contentBrightSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();

            // The image atom is allocated last and drawn last.
            this.imageRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
        }

        /// <summary>
        /// Every id allocated in AllocateAtoms must be released here. Deallocate takes the id by
        /// reference.
        /// </summary>
        protected override void DeallocateAtoms()
        {
            // Each call takes the id by reference, so the container can update the stored id.
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.glowSquircleId);

            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.backgroundSquircleId);

            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.outerBorderRectId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.outerBorderSquircleId);

            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.innerBorderRectId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.innerBorderSquircleId);

            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.outerHighlightRectId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.outerHighlightSquircleId);

            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.highlightRectId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.highlightSquircleId);

            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.contentRectId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.contentSquircleId);

            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.contentBrightRectId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.contentBrightSquircleId);

            // Releases the image atom, matching the last allocation.
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.imageRectId);
        }

        /// <summary>
        /// Later draws cover earlier ones: glow, background, the middle layers in their mode, then
        /// the image on top.
        /// </summary>
        protected override void Render(UIPrimitiveDrawer drawer)
        {
            // All rects and atoms are recomputed on every render, so changes to layout, shape or
            // texture size show up without an explicit invalidation.
            this.ComputeRectsAndSetupAllAtoms();

            // Render glow
            if (!this.skipGlowSquircle)
            {
                // The ids are passed by reference, as they are to the container.
                drawer.Squircle(ref this.glowSquircleId);
            }

            // Render base squircle
            if (!this.skipBackgroundSquircle)
            {
                // Drawn after the glow, so the glow shows only where it extends beyond the
                // background.
                drawer.Squircle(ref this.backgroundSquircleId);
            }

            // Render Border / Level / Content
            if (this.ShouldRenderShape)
            {
                // The mode is checked here and again inside the setup methods, so the drawn atoms
                // and the freshly written atoms always match within one Render.
                this.RenderItemWithShape(drawer);
            }
            else
            {
                this.RenderItemWithSquircle(drawer);
            }

            // Render constructible image
            if (!this.skipConstructibleImage)
            {
                // The image uses its own texture and material, unlike the shape layers, which
                // share shapeMaterial.
                drawer.Rect(ref this.imageRectId, this.constructibleTexture, this.constructibleMaterial.Id);
            }
        }

        /// <summary>
        /// This registers the style-rule mutators. Each one writes through the public property, so
        /// style changes rebuild the affected atoms.
        /// </summary>
        [MutatorsProvider]
        private static void LoadStyles(MutatorsReceiver receiver)
        {
            // BackgroundCornerRadius, GlowAlphaMultiplier, ShapeFakeMargin, the textures and
            // HideConstructibleImage are not registered here, so style rules never set them.
            receiver.Add<ConstructibleItemPortrait, Color>(Mutators.BackgroundColor);
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.BackgroundThickness);
            receiver.Add<ConstructibleItemPortrait, Color>(Mutators.OuterBorderColor);
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.OuterBorderThickness);
            receiver.Add<ConstructibleItemPortrait, Color>(Mutators.InnerBorderColor);
            // Gradient mutator sets are added through an overload that takes only the widget type.
            receiver.Add<ConstructibleItemPortrait>(Mutators.InnerBorderGradient);
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.InnerBorderThickness);
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.HighlightThickness);
            receiver.Add<ConstructibleItemPortrait, Color>(Mutators.HighlightColor);
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.HighlightAlphaMultiplier);
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.OuterHighlightThickness);
            receiver.Add<ConstructibleItemPortrait, Color>(Mutators.OuterHighlightColor);
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.GlowThickness);
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.GlowCornerRadius);
            receiver.Add<ConstructibleItemPortrait>(Mutators.GlowGradient);
            receiver.Add<ConstructibleItemPortrait, Color>(Mutators.ContentColor);
            receiver.Add<ConstructibleItemPortrait, Color>(Mutators.ContentBrightColor);
            receiver.Add<ConstructibleItemPortrait>(Mutators.ContentBrightGradient);
            receiver.Add<ConstructibleItemPortrait, Color>(Mutators.ConstructibleColor);
            // The anchor mutators are keyed by generic anchor identifiers rather than names
            // specific to the image.
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.ConstructibleLeftAnchorPercent);
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.ConstructibleRightAnchorPercent);
            receiver.Add<ConstructibleItemPortrait, float>(Mutators.ConstructibleBottomAnchorPercent);
        }

        /// <summary>
        /// Each set pairs a style identifier with a getter on the backing field and a setter
        /// through the property. Gradient getters go through the property to resolve the reference.
        /// </summary>
        private static class Mutators
        {
            /// <summary>
            /// Reading the field avoids side effects, while writing through the property lets its
            /// equality check and atom rebuild run.
            /// </summary>
            public static readonly MutatorSet<ConstructibleItemPortrait, Color> BackgroundColor =
                new MutatorSet<ConstructibleItemPortrait, Color>(
                    StyleItemIdentifiers.BackgroundColor,
                    t => t.backgroundColor,
                    (t, x) => t.BackgroundColor = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, float> BackgroundThickness =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.BackgroundThickness,
                    t => t.backgroundThickness,
                    (t, x) => t.BackgroundThickness = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, Color> OuterBorderColor =
                new MutatorSet<ConstructibleItemPortrait, Color>(
                    StyleItemIdentifiers.OuterBorderColor,
                    t => t.outerBorderColor,
                    (t, x) => t.OuterBorderColor = x);
            public static readonly MutatorSet<ConstructibleItemPortrait, float> OuterBorderThickness =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.OuterBorderThickness,
                    t => t.outerBorderThickness,
                    (t, x) => t.OuterBorderThickness = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, Color> InnerBorderColor =
                new MutatorSet<ConstructibleItemPortrait, Color>(
                    StyleItemIdentifiers.InnerBorderColor,
                    t => t.innerBorderColor,
                    (t, x) => t.InnerBorderColor = x);
            /// <summary>
            /// The getter goes through the property because the field is a reference wrapper, not
            /// the gradient itself.
            /// </summary>
            public static readonly MutatorSet<ConstructibleItemPortrait, UIGradient> InnerBorderGradient =
                new MutatorSet<ConstructibleItemPortrait, UIGradient>(
                    StyleItemIdentifiers.InnerBorderGradient,
                    t => t.InnerBorderGradient,
                    (t, x) => t.InnerBorderGradient = x);
            public static readonly MutatorSet<ConstructibleItemPortrait, float> InnerBorderThickness =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.InnerBorderThickness,
                    t => t.innerBorderThickness,
                    (t, x) => t.InnerBorderThickness = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, float> HighlightThickness =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.HighlightThickness,
                    t => t.highlightThickness,
                    (t, x) => t.HighlightThickness = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, Color> HighlightColor =
                new MutatorSet<ConstructibleItemPortrait, Color>(
                    StyleItemIdentifiers.HighlightColor,
                    t => t.highlightColor,
                    (t, x) => t.HighlightColor = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, float> HighlightAlphaMultiplier =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.HighlightAlphaMultiplier,
                    t => t.highlightAlphaMultiplier,
                    (t, x) => t.HighlightAlphaMultiplier = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, float> OuterHighlightThickness =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.OuterHighlightThickness,
                    t => t.outerHighlightThickness,
                    (t, x) => t.OuterHighlightThickness = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, Color> OuterHighlightColor =
                new MutatorSet<ConstructibleItemPortrait, Color>(
                    StyleItemIdentifiers.OuterHighlightColor,
                    t => t.outerHighlightColor,
                    (t, x) => t.OuterHighlightColor = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, float> GlowThickness =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.GlowThickness,
                    t => t.glowThickness,
                    (t, x) => t.GlowThickness = x);
            /// <summary>
            /// Writing the glow radius rebuilds the glow atom at once, since that atom reads the
            /// field directly.
            /// </summary>
            public static readonly MutatorSet<ConstructibleItemPortrait, float> GlowCornerRadius =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.GlowCornerRadius,
                    t => t.glowCornerRadius,
                    (t, x) => t.GlowCornerRadius = x);
            public static readonly MutatorSet<ConstructibleItemPortrait, UIGradient> GlowGradient =
                new MutatorSet<ConstructibleItemPortrait, UIGradient>(
                    StyleItemIdentifiers.GlowGradient,
                    t => t.GlowGradient,
                    (t, x) => t.GlowGradient = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, Color> ContentColor =
                new MutatorSet<ConstructibleItemPortrait, Color>(
                    StyleItemIdentifiers.ContentColor,
                    t => t.contentColor,
                    (t, x) => t.ContentColor = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, Color> ContentBrightColor =
                new MutatorSet<ConstructibleItemPortrait, Color>(
                    StyleItemIdentifiers.ContentBrightColor,
                    t => t.contentBrightColor,
                    (t, x) => t.ContentBrightColor = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, UIGradient> ContentBrightGradient =
                new MutatorSet<ConstructibleItemPortrait, UIGradient>(
                    StyleItemIdentifiers.ContentBrightGradient,
                    t => t.ContentBrightGradient,
                    (t, x) => t.ContentBrightGradient = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, Color> ConstructibleColor =
                new MutatorSet<ConstructibleItemPortrait, Color>(
                    StyleItemIdentifiers.ConstructibleColor,
                    t => t.constructibleColor,
                    (t, x) => t.ConstructibleColor = x);

            /// <summary>
            /// Maps the generic LeftAnchorPercent style item onto the image's left anchor.
            /// </summary>
            public static readonly MutatorSet<ConstructibleItemPortrait, float> ConstructibleLeftAnchorPercent =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.LeftAnchorPercent,
                    t => t.constructibleLeftAnchorPercent,
                    (t, x) => t.ConstructibleLeftAnchorPercent = x);

            public static readonly MutatorSet<ConstructibleItemPortrait, float> ConstructibleRightAnchorPercent =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.RightAnchorPercent,
                    t => t.constructibleRightAnchorPercent,
                    (t, x) => t.ConstructibleRightAnchorPercent = x);

            /// <summary>
            /// Maps the generic BottomAnchorPercent style item onto the image's bottom anchor.
            /// </summary>
            public static readonly MutatorSet<ConstructibleItemPortrait, float> ConstructibleBottomAnchorPercent =
                new MutatorSet<ConstructibleItemPortrait, float>(
                    StyleItemIdentifiers.BottomAnchorPercent,
                    t => t.constructibleBottomAnchorPercent,
                    (t, x) => t.ConstructibleBottomAnchorPercent = x);
        }

        /// <summary>
        /// In shape mode every layer reuses the same shape texture, each in its own nested rect.
        /// The border bands come from layering, with larger filled rects drawn under smaller ones,
        /// not from strokes.
        /// </summary>
        private void RenderItemWithShape(UIPrimitiveDrawer drawer)
        {
            if (!this.skipOuterBorder)
            {
                // Every shape-mode layer draws the same shape texture with shapeMaterial and
                // differs only in rect and colour.
                drawer.Rect(ref this.outerBorderRectId, this.shape, this.shapeMaterial.Id);
            }

            if (!this.skipInnerBorder)
            {
                // Drawn over the outer border; the band left visible is the outerBorderThickness
                // gap between the two rects.
                drawer.Rect(ref this.innerBorderRectId, this.shape, this.shapeMaterial.Id);
            }

            if (!this.skipHighlight)
            {
                // The highlight rect equals the outer border rect, so when visible it covers both
                // borders as far as the texture's coverage allows.
                drawer.Rect(ref this.highlightRectId, this.shape, this.shapeMaterial.Id);
            }

            if (!this.skipOuterHighlight)
            {
                // In shape mode the outer highlight comes after the highlight and is the largest
                // rect, so it draws over every earlier shape layer in its area.
                drawer.Rect(ref this.outerHighlightRectId, this.shape, this.shapeMaterial.Id);
            }

            // Render content background
            if (!this.skipContent)
            {
                // Content is drawn after both highlights and is the smallest rect, so it stays
                // visible in the middle.
                drawer.Rect(ref this.contentRectId, this.shape, this.shapeMaterial.Id);
            }

            if (!this.skipContentBright)
            {
                // Shares the content rect, so it tints the whole content area with its gradient.
                drawer.Rect(ref this.contentBrightRectId, this.shape, this.shapeMaterial.Id);
            }
        }

        /// <summary>
        /// Squircle mode draws the borders and highlights as strokes of their thickness. Here the
        /// outer highlight is drawn before the highlight, the reverse of shape mode.
        /// </summary>
        private void RenderItemWithSquircle(UIPrimitiveDrawer drawer)
        {
            // Render outer border
            if (!this.skipOuterBorder)
            {
                // Drawn as a stroke of outerBorderThickness on the outer border rect.
                drawer.Squircle(ref this.outerBorderSquircleId);
            }

            // Render inner border
            if (!this.skipInnerBorder)
            {
                // Stroked on the smaller inner border rect, inside the outer border band.
                drawer.Squircle(ref this.innerBorderSquircleId);
            }

            // Render outer highlight
            if (!this.skipOuterHighlight)
            {
                // The outer highlight squircle is stroked on the largest rect, outside the
                // borders.
                drawer.Squircle(ref this.outerHighlightSquircleId);
            }

            // Render highlight
            if (!this.skipHighlight)
            {
                // Stroked on the highlight rect, which matches the outer border rect, so it lies
                // over the outer border stroke.
                drawer.Squircle(ref this.highlightSquircleId);
            }

            // Render content background
            if (!this.skipContent)
            {
                // Filled over the content rect after all strokes.
                drawer.Squircle(ref this.contentSquircleId);
            }

            if (!this.skipContentBright)
            {
                // Filled on the same rect as the content, above it.
                drawer.Squircle(ref this.contentBrightSquircleId);
            }
        }

        /// <summary>
        /// The instant flag is passed through to the style controller; Refresh always passes false.
        /// </summary>
        private void RefreshStyle(bool instant = false)
        {
            // Taken by reference so tag changes go to the widget's own controller.
            ref var styleController = ref this.StyleController;

            // The accumulator is shared, so it is cleared before use to drop tags left by an
            // earlier caller.
            ref var additionalTags = ref Utils.DataUtils.AdditionalTagAcc;
            additionalTags.Clear();

            // Shape is compared against the unit shape first. If both serialized shapes are the
            // same texture, the style always receives the Unit tag.
            if (this.shape.Equals(this.UnitShape))
            {
                // Comparisons read the public properties, which return the serialized textures.
                additionalTags.Add(StyleAdditionalTagsIdentifiers.Unit);
            }
            else if (this.shape.Equals(this.ExtensionShape))
            {
                // No tag is added when the shape matches neither serialized texture, so style
                // rules then see no shape tag.
                additionalTags.Add(StyleAdditionalTagsIdentifiers.Extension);
            }

            // The accumulator is passed by reference along with the instant flag.
            styleController.SetAdditionalTags(ref additionalTags, instant);
        }

        /// <summary>
        /// Runs on every Render and from OnValidate and ShapeFakeMargin. It derives the nested
        /// rects in order, each from the previous one, then rebuilds all atoms from them.
        /// </summary>
        private void ComputeRectsAndSetupAllAtoms()
        {
            // local rect
            var localRect = this.UITransform.LocalRect;

            // shape
            var uiShape = this.shape;

            // background thickness
            var backgroundThicknessValue = this.backgroundThickness;

            // Starts from the full local rect; the aspect fit below may shrink one axis.
            this.outerBorderRect = localRect;

            // Requesting the size lets WidthHeight become valid. Until it loads, the aspect fit
            // may be skipped or use placeholder sizes.
            if (!uiShape.Loaded)
            {
                // Only requested when not yet loaded, so repeated renders do not re-request a
                // loaded shape.
                uiShape.RequestSize();
            }

            // Read right after the request, so on the first frames it may not reflect the real
            // texture size.
            var uiShapeSize = uiShape.WidthHeight;

            // When the shape texture is not square, the outer border rect is reshaped to the
            // texture's aspect ratio and centred, keeping the widget's width (wide texture) or
            // height (tall texture). For example, a 100x100 widget with a 200x100 texture keeps x
            // and sets shapeWidth = 100 * 0.5 = 50, spanning yMin+25 to yMin+75. When no shape is
            // set, or its size is still unknown, the sizes may match and the rect stays the local
            // rect.
            if (!Mathf.Approximately(uiShapeSize.x, uiShapeSize.y))
            {
                // The wider side decides which axis is kept; a square texture skips both branches.
                if (uiShapeSize.x > uiShapeSize.y)
                {
                    // The variable is named shapeWidth, but in this branch it becomes the rect's
                    // height.
                    float shapeWidth = outerBorderRect.width * (uiShapeSize.y / uiShapeSize.x);
                    outerBorderRect.yMin = outerBorderRect.yMin + outerBorderRect.height / 2f - shapeWidth / 2f;
                    // Computed from the updated yMin, so these two lines must stay in this order.
                    outerBorderRect.yMax = outerBorderRect.yMin + shapeWidth;
                }
                else
                {
                    // For an 80 wide, 100 high widget and a 100x200 texture, shapeWidth = 100 *
                    // 0.5 = 50.
                    float shapeWidth = outerBorderRect.height * (uiShapeSize.x / uiShapeSize.y);
                    // Continuing that example, xMin moves by 40 - 25 = 15, centring the 50-wide
                    // rect in the 80-wide widget.
                    outerBorderRect.xMin = outerBorderRect.xMin + outerBorderRect.width / 2f - shapeWidth / 2f;
                    outerBorderRect.xMax = outerBorderRect.xMin + shapeWidth;
                }
            }

            // The background thickness is applied after the aspect fit, so it insets the fitted
            // rect rather than the raw local rect.
            this.outerBorderRect.xMin += backgroundThicknessValue;
            // A thickness of 3 on a 100x100 fitted rect leaves 94x94.
            this.outerBorderRect.xMax -= backgroundThicknessValue;
            this.outerBorderRect.yMin += backgroundThicknessValue;
            this.outerBorderRect.yMax -= backgroundThicknessValue;

            // Highlight rectangles
            this.highlightRect = this.outerBorderRect;

            // The outer highlight grows outward from the highlight rect, while the inner border
            // and content shrink inward. A thickness of 8 adds 16 to both width and height.
            this.outerHighlightRect = this.highlightRect;
            // The outer highlight may extend past the local rect and is not clipped here.
            this.outerHighlightRect.xMin -= this.outerHighlightThickness;
            this.outerHighlightRect.xMax += this.outerHighlightThickness;
            this.outerHighlightRect.yMin -= this.outerHighlightThickness;
            this.outerHighlightRect.yMax += this.outerHighlightThickness;

            // Border rectangles
            this.innerBorderRect = this.outerBorderRect;
            // With outer border thickness 3, the 94x94 rect from above becomes 88x88.
            this.innerBorderRect.xMin += this.outerBorderThickness;
            this.innerBorderRect.xMax -= this.outerBorderThickness;
            this.innerBorderRect.yMin += this.outerBorderThickness;
            this.innerBorderRect.yMax -= this.outerBorderThickness;

            // Content rectangle
            this.contentRect = this.innerBorderRect;
            // With inner border thickness 2, the content rect becomes 84x84.
            this.contentRect.xMin += this.innerBorderThickness;
            this.contentRect.xMax -= this.innerBorderThickness;
            this.contentRect.yMin += this.innerBorderThickness;
            this.contentRect.yMax -= this.innerBorderThickness;

            // Constructible rectangle
            this.constructibleImageRect = this.contentRect;
            // The anchors are percentages of the whole widget's width and height, not of the
            // content rect. A left anchor of 10 on a 200-wide widget moves xMin in by 20.
            this.constructibleImageRect.xMin += this.UITransform.Width * (this.constructibleLeftAnchorPercent * 0.01f);
            // For a 200-wide widget with left 10 and right 10, each edge moves in by 20, so an
            // 84-wide content rect leaves a 44-wide image.
            this.constructibleImageRect.xMax -= this.UITransform.Width * (this.constructibleRightAnchorPercent * 0.01f);
            // Bottom anchor percent is taken from the widget height, so 5 on a 200-high widget
            // lifts the image's lower edge by 10.
            this.constructibleImageRect.yMax -= this.UITransform.Height * (this.constructibleBottomAnchorPercent * 0.01f);
            // The image is kept square, with height equal to its width after the left and right
            // anchors. It grows upward from the bottom anchor, so a bottom anchor that is too
            // large can push it above the content.
            this.constructibleImageRect.yMin = this.constructibleImageRect.yMax - this.constructibleImageRect.width;

            // Level
            this.levelRect = localRect;

            // Glow rectangle
            this.glowRect = localRect;
            // The glow grows from the local rect, not the fitted rect, so it surrounds the whole
            // widget.
            this.glowRect.xMin -= this.glowThickness;
            this.glowRect.xMax += this.glowThickness;
            this.glowRect.yMin -= this.glowThickness;
            this.glowRect.yMax += this.glowThickness;

            // Runs last because every setup method copies one of the rects computed above.
            this.SetupAllAtoms();
        }

        /// <summary>
        /// This runs after the rects are computed, because every atom copies a cached rect. It sets
        /// up the atoms for the active mode only.
        /// </summary>
        private void SetupAllAtoms()
        {
            // The glow, background and image atoms are rebuilt in both modes.
            this.SetupGlowSquircleAtom();

            this.SetupBackgroundSquircleAtom();

            this.SetupImageRectAtom();

            // Only one of these two calls does work, depending on ShouldRenderShape.
            this.SetupAllShapeAtomsIfNecessary();

            this.SetupAllSquircleAtomIfNecessary();
        }

        private void SetupAllShapeAtomsIfNecessary()
        {
            // In squircle mode the rect atoms keep whatever data they last held.
            if (this.ShouldRenderShape)
            {
                this.SetupOuterBorderRectAtom();

                this.SetupInnerBorderRectAtom();

                this.SetupHighlightRectAtom();
                this.SetupOuterHighlightRectAtom();

                this.SetupContentRectAtom();
                this.SetupContentBrightRectAtom();
            }
        }

        private void SetupAllSquircleAtomIfNecessary()
        {
            // The squircle atoms are rebuilt only when no shape is defined.
            if (!this.ShouldRenderShape)
            {
                this.SetupOuterBorderSquircleAtom();

                this.SetupInnerBorderSquircleAtom();

                this.SetupHighlightSquircleAtom();
                this.SetupOuterHighlightSquircleAtom();

                this.SetupContentSquircleAtom();
                this.SetupContentBrightSquircleAtom();
            }
        }

        /// <summary>
        /// These helpers route to the rect or squircle variant according to the current shape. The
        /// inactive variant keeps stale data until the mode switches back.
        /// </summary>
        private void SetupOuterBorderAtom()
        {
            // Mode routing keeps property setters from writing to the atom that is not drawn.
            if (this.ShouldRenderShape)
            {
                this.SetupOuterBorderRectAtom();
            }
            else
            {
                this.SetupOuterBorderSquircleAtom();
            }
        }

        private void SetupInnerBorderAtom()
        {
            if (this.ShouldRenderShape)
            {
                this.SetupInnerBorderRectAtom();
            }
            else
            {
                this.SetupInnerBorderSquircleAtom();
            }
        }

        /// <summary>
        /// Also called from HighlightAlphaMultiplier, which changes the highlight's effective
        /// alpha.
        /// </summary>
        private void SetupHighlightAtoms()
        {
            if (this.ShouldRenderShape)
            {
                this.SetupHighlightRectAtom();
            }
            else
            {
                this.SetupHighlightSquircleAtom();
            }
        }

        private void SetupOuterHighlightAtoms()
        {
            if (this.ShouldRenderShape)
            {
                this.SetupOuterHighlightRectAtom();
            }
            else
            {
                this.SetupOuterHighlightSquircleAtom();
            }
        }

        /// <summary>
        /// Content setters route here so only the drawn variant is rewritten.
        /// </summary>
        private void SetupContentAtoms()
        {
            if (this.ShouldRenderShape)
            {
                this.SetupContentRectAtom();
            }
            else
            {
                this.SetupContentSquircleAtom();
            }
        }

        /// <summary>
        /// Called from both bright content setters, colour and gradient.
        /// </summary>
        private void SetupContentBrightAtoms()
        {
            if (this.ShouldRenderShape)
            {
                this.SetupContentBrightRectAtom();
            }
            else
            {
                this.SetupContentBrightSquircleAtom();
            }
        }

        /// <summary>
        /// The glow is tinted only by its gradient. Its base colour is white, with alpha set by
        /// glowAlphaMultiplier, and a multiplier of 0 skips drawing it entirely.
        /// </summary>
        private void SetupGlowSquircleAtom()
        {
            // Starting from white means the glow's hue comes entirely from GlowGradient. When
            // GlowGradient is null, GradientId is -1 and a plain white glow is drawn.
            var color = Color.white;
            // With glowAlphaMultiplier 0.25, the glow is drawn at alpha 0.25.
            color.a *= this.glowAlphaMultiplier;

            // float.Epsilon is the smallest positive float, so in practice only an alpha of zero
            // or below skips the glow.
            this.skipGlowSquircle = color.a <= float.Epsilon;

            // TransformId links the atom to the widget's matrix atom, so Position is in local
            // space.
            var data = new UIPrimitiveSquircleData
            {
                Color = color,
                CornerRadiuses = new Vector4(this.glowCornerRadius, this.glowCornerRadius, this.glowCornerRadius, this.glowCornerRadius),
                GradientId = this.GlowGradient?.GetAtomId().Index ?? -1,
                MaterialPropertyOverridesId = -1,
                Position = this.glowRect,
                StrokeWidth = -1.0f,
                Texcoords = UITexture.White.Coordinates,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index
            };

            // The atom data is replaced as a whole on each setup.
            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.glowSquircleId, ref data);
        }

        /// <summary>
        /// The background covers the full local rect, not the fitted outer border rect, and it is
        /// skipped when fully transparent.
        /// </summary>
        private void SetupBackgroundSquircleAtom()
        {
            // Only the alpha decides; thickness does not apply to the background fill.
            this.skipBackgroundSquircle = this.backgroundColor.a <= float.Epsilon;

            // StrokeWidth -1, as opposed to the positive thickness the border layers pass, is used
            // for the filled layers.
            var data = new UIPrimitiveSquircleData
            {
                Color = this.backgroundColor,
                CornerRadiuses = new Vector4(this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius),
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.UITransform.LocalRect,
                StrokeWidth = -1.0f,
                Texcoords = UITexture.White.Coordinates,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index
            };

            // Written whatever the skip flag, so making the colour opaque again takes effect with
            // no extra setup.
            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.backgroundSquircleId, ref data);
        }

        /// <summary>
        /// In rect mode, thickness does not affect skipping, because the band comes from the size
        /// gap to the next rect. Only alpha decides.
        /// </summary>
        private void SetupOuterBorderRectAtom()
        {
            // Each shape rect setup requests the texture size before reading its coordinates.
            this.shape.RequestSize();

            // Thickness is ignored here because the outer border band is the gap to the inner
            // border rect.
            this.skipOuterBorder = this.outerBorderColor.a <= float.Epsilon;

            // The texture coordinates come from the shape, so the rect takes the shape's outline
            // rather than a plain rectangle.
            var data = new UIPrimitiveRectData
            {
                Color = this.outerBorderColor,
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.outerBorderRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = this.shape.Coordinates,
                StrokeWidth = -1.0f,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };

            // Written even when the layer is skipped, so a later colour change only updates data.
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.outerBorderRectId, ref data);
        }

        private void SetupOuterBorderSquircleAtom()
        {
            // A squircle with no stroke width would render as nothing useful, so zero thickness
            // skips the layer as well as zero alpha.
            this.skipOuterBorder = this.outerBorderThickness <= float.Epsilon || this.outerBorderColor.a <= float.Epsilon;

            // The squircle variant keeps the same rect as the rect variant but draws a stroke
            // instead of a fill.
            var data = new UIPrimitiveSquircleData
            {
                Color = this.outerBorderColor,
                CornerRadiuses = new Vector4(this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius),
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.outerBorderRect,
                Texcoords = UITexture.White.Coordinates,
                StrokeWidth = this.outerBorderThickness,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index
            };

            // Stored in the squircle atom, separate from the rect atom.
            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.outerBorderSquircleId, ref data);
        }

        private void SetupInnerBorderRectAtom()
        {
            this.shape.RequestSize();

            // The inner border gradient does not affect skipping; only the colour alpha does.
            this.skipInnerBorder = this.innerBorderColor.a <= float.Epsilon;

            // The inner border gradient is used in both modes, unlike the outer border, which
            // never has one.
            var data = new UIPrimitiveRectData
            {
                Color = this.innerBorderColor,
                GradientId = this.InnerBorderGradient?.GetAtomId().Index ?? -1,
                MaterialPropertyOverridesId = -1,
                Position = this.innerBorderRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = this.shape.Coordinates,
                StrokeWidth = -1.0f,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };

            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.innerBorderRectId, ref data);
        }

        private void SetupInnerBorderSquircleAtom()
        {
            // Zero thickness skips the squircle inner border, just as it does the outer border.
            this.skipInnerBorder = this.innerBorderThickness <= float.Epsilon || this.innerBorderColor.a <= float.Epsilon;

            // Same rounding as every other squircle layer: the background corner radius.
            var data = new UIPrimitiveSquircleData
            {
                Color = this.innerBorderColor,
                CornerRadiuses = new Vector4(this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius),
                GradientId = this.InnerBorderGradient?.GetAtomId().Index ?? -1,
                MaterialPropertyOverridesId = -1,
                Position = this.innerBorderRect,
                StrokeWidth = this.innerBorderThickness,
                Texcoords = UITexture.White.Coordinates,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index
            };

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.innerBorderSquircleId, ref data);
        }

        /// <summary>
        /// Fills the outer border area in shape mode and takes no thickness.
        /// </summary>
        private void SetupHighlightRectAtom()
        {
            this.shape.RequestSize();

            var color = this.highlightColor;
            // The multiplier scales a copy of the colour, leaving the stored highlightColor
            // unchanged for later mutator reads.
            color.a *= this.highlightAlphaMultiplier;

            // A transparent highlight colour or a multiplier of 0 skips this layer.
            this.skipHighlight = color.a <= float.Epsilon;

            var data = new UIPrimitiveRectData
            {
                Color = color,
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.highlightRect,
                Texcoords = this.shape.Coordinates,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                StrokeWidth = -1,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };

            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.highlightRectId, ref data);
        }

        /// <summary>
        /// Unlike the squircle borders, the highlight is not skipped for zero thickness, only for
        /// alpha.
        /// </summary>
        private void SetupHighlightSquircleAtom()
        {
            var color = this.highlightColor;
            color.a *= this.highlightAlphaMultiplier;

            this.skipHighlight = color.a <= float.Epsilon;

            // The stroke width is highlightThickness, which only this variant reads.
            var data = new UIPrimitiveSquircleData
            {
                Color = color,
                CornerRadiuses = new Vector4(this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius),
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.highlightRect,
                Texcoords = UITexture.White.Coordinates,
                StrokeWidth = this.highlightThickness,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index
            };

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.highlightSquircleId, ref data);
        }

        /// <summary>
        /// Shape-mode outer highlight: a filled shape on the larger outer highlight rect.
        /// </summary>
        private void SetupOuterHighlightRectAtom()
        {
            this.shape.RequestSize();


            var color = this.outerHighlightColor;
            // Uses the shared highlight multiplier, not a separate outer one.
            color.a *= this.highlightAlphaMultiplier;

            this.skipOuterHighlight = color.a <= float.Epsilon;

            var data = new UIPrimitiveRectData
            {
                Color = color,
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.outerHighlightRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = this.shape.Coordinates,
                StrokeWidth = -1,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };

            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.outerHighlightRectId, ref data);
        }

        /// <summary>
        /// Squircle-mode outer highlight, stroked with outerHighlightThickness on the enlarged
        /// rect.
        /// </summary>
        private void SetupOuterHighlightSquircleAtom()
        {
            var color = this.outerHighlightColor;
            color.a *= this.highlightAlphaMultiplier;

            this.skipOuterHighlight = color.a <= float.Epsilon;

            var data = new UIPrimitiveSquircleData
            {
                Color = color,
                CornerRadiuses = new Vector4(this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius),
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.outerHighlightRect,
                Texcoords = UITexture.White.Coordinates,
                StrokeWidth = this.outerHighlightThickness,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index
            };

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.outerHighlightSquircleId, ref data);
        }

        /// <summary>
        /// Fills contentRect with contentColor in the shape's outline.
        /// </summary>
        private void SetupContentRectAtom()
        {
            this.shape.RequestSize();

            // Content has no thickness, so only alpha decides.
            this.skipContent = this.contentColor.a <= float.Epsilon;

            var data = new UIPrimitiveRectData
            {
                Color = this.contentColor,
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.contentRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = this.shape.Coordinates,
                StrokeWidth = -1,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };

            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.contentRectId, ref data);
        }

        /// <summary>
        /// Squircle content fill, rounded by the background corner radius.
        /// </summary>
        private void SetupContentSquircleAtom()
        {
            // Same rule as the rect variant, since the content fill has no thickness.
            this.skipContent = this.contentColor.a <= float.Epsilon;

            var data = new UIPrimitiveSquircleData
            {
                Color = this.contentColor,
                CornerRadiuses = new Vector4(this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius),
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.contentRect,
                Texcoords = UITexture.White.Coordinates,
                StrokeWidth = -1,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index
            };

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.contentSquircleId, ref data);
        }

        /// <summary>
        /// Bright content shares the content rect and differs from the content layer by its
        /// gradient.
        /// </summary>
        private void SetupContentBrightRectAtom()
        {
            this.shape.RequestSize();

            // The bright content layer draws only when a gradient is set. Without one it is
            // skipped even if its colour is opaque.
            this.skipContentBright = this.ContentBrightGradient == null || this.contentBrightColor.a <= float.Epsilon;

            // GradientId is -1 only when the layer is already skipped for lacking a gradient.
            var data = new UIPrimitiveRectData
            {
                Color = this.contentBrightColor,
                GradientId = this.ContentBrightGradient?.GetAtomId().Index ?? -1,
                MaterialPropertyOverridesId = -1,
                Position = this.contentRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = this.shape.Coordinates,
                StrokeWidth = -1,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };

            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.contentBrightRectId, ref data);
        }

        /// <summary>
        /// Squircle variant of the bright content, with the same skip rule as the rect variant.
        /// </summary>
        private void SetupContentBrightSquircleAtom()
        {
            this.skipContentBright = this.ContentBrightGradient == null || this.contentBrightColor.a <= float.Epsilon;

            var data = new UIPrimitiveSquircleData
            {
                Color = this.contentBrightColor,
                CornerRadiuses = new Vector4(this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius, this.backgroundCornerRadius),
                GradientId = this.ContentBrightGradient?.GetAtomId().Index ?? -1,
                MaterialPropertyOverridesId = -1,
                Position = this.contentRect,
                Texcoords = UITexture.White.Coordinates,
                StrokeWidth = -1,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index
            };

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.contentBrightSquircleId, ref data);
        }

        /// <summary>
        /// Rebuilt by every image property setter and by every full atom setup.
        /// </summary>
        private void SetupImageRectAtom()
        {
            // Requested before Coordinates is read below.
            this.constructibleTexture.RequestSize();

            // A hidden image still has its atom data set, so unhiding only needs to flip the skip
            // flag.
            this.skipConstructibleImage = this.constructibleColor.a <= float.Epsilon || this.hideConstructibleImage;

            // Uses the cached image rect, so anchor changes move it only after the rects are
            // recomputed.
            var data = new UIPrimitiveRectData
            {
                Color = this.constructibleColor,
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.constructibleImageRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = this.constructibleTexture.Coordinates,
                StrokeWidth = -1,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };

            // Written regardless of the skip flag, like the other layers.
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.imageRectId, ref data);
        }

        #endregion
    }
}
