/*
 * Draws a portrait widget made of four stacked layers (outer border, inner border, content,
 * contour) plus a fixed-size icon. If the shape texture is defined, the layers are drawn as rect
 * atoms textured with that shape; otherwise they are drawn as squircle primitives with rounded
 * corners. Each Render first recomputes the nested rects from the transform's local rect and then
 * rewrites the atom data. Between renders, each property setter rewrites only the atom of the
 * layer it changes. The style system reaches the same setters through the Mutators table
 * registered in LoadStyles, and Refresh feeds in game data (icon, empire gradient and color, style
 * tags). Atom ids start as Invalid, are allocated in AllocateAtoms and released in
 * DeallocateAtoms.
 */
using System;
using System.Runtime.CompilerServices;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Text.Binders;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Also runs in edit mode, so the editor lays out and draws the portrait too. Every layer owns
    /// both a rect atom and a squircle atom, and ShouldRenderShape decides which of the two is set
    /// up and drawn.
    /// </summary>
    [ExecuteInEditMode]
    public class BombardEntityPortrait : UIWidget
    {
        #region --- Exposed properties
        /// <summary>
        /// Gets or sets the shape texture.
        /// </summary>
        public UITexture Shape
        {
            get => this.shape;
            set
            {
                // There is no equality check here. Only the four rect atoms are rebuilt, and only
                // if the new texture is defined. Squircle atoms are rebuilt by the next Render
                // through ComputeRectsAndSetupAllAtoms.
                this.shape = value;
                SetupAllShapeAtomsIfNecessary();
            }
        }

        /// <summary>
        /// Gets or sets the color of the outer border.
        /// </summary>
        public Color OuterBorderColor
        {
            get => this.outerBorderColor;
            set
            {
                // The equality check skips the rebuild when the style system reapplies the same
                // color. Only the outer border atom of the active family is rewritten, because its
                // rect does not depend on color.
                if(this.outerBorderColor != value)
                {
                    this.outerBorderColor = value;
                    SetupOuterBorderAtom();
                }
            }
        }

        /// <summary>
        /// Gets or sets the thickness of the outer border.
        /// </summary>
        public float OuterBorderThickness
        {
            get => this.outerBorderThickness;
            set
            {
                // Mathf.Approximately ignores differences within a small tolerance. A thickness
                // change also moves the inner border, content and icon rects, but those are
                // recomputed only at the next Render. This setter only refreshes the outer border
                // atom: its skip flag and, in squircle mode, its stroke width.
                if(Mathf.Approximately(this.outerBorderThickness, value) == false)
                {
                    this.outerBorderThickness = value;
                    SetupOuterBorderAtom();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the inner border.
        /// </summary>
        public Color InnerBorderColor
        {
            get => this.innerBorderColor;
            set
            {
                // An alpha at or below float.Epsilon makes the rebuilt atom set skipInnerBorder,
                // so Render leaves this layer out.
                if(this.innerBorderColor != value)
                {
                    this.innerBorderColor = value;
                    SetupInnerBorderAtom();
                }
            }
        }

        /// <summary>
        /// Gets or sets the gradient of the inner border.
        /// </summary>
        public UIGradient InnerBorderGradient
        {
            get => this.innerBorderGradient.GetValue();
            set
            {
                // There is no equality check, so assigning the same gradient again still marks its
                // buffer content invalid and rebuilds the inner border atom. A null value is
                // stored as is and becomes GradientId -1 in the atom.
                value?.InvalidateBufferContent();
                this.innerBorderGradient.SetValue(value);
                SetupInnerBorderAtom();
            }
        }

        /// <summary>
        /// Gets or sets the thickness of the inner border.
        /// </summary>
        public float InnerBorderThickness
        {
            get => this.innerBorderThickness;
            set
            {
                if(Mathf.Approximately(this.innerBorderThickness, value) == false)
                {
                    this.innerBorderThickness = value;
                    SetupInnerBorderAtom();
                }
            }
        }

        /// <summary>
        /// Gets or sets the color of the content.
        /// </summary>
        public Color ContentColor
        {
            get => this.contentColor;
            set
            {
                if(this.contentColor != value)
                {
                    // Content has no thickness, so in both families only this color's alpha
                    // decides whether skipContent is set.
                    this.contentColor = value;
                    SetupContentAtoms();
                }
            }
        }

        /// <summary>
        /// Gets or sets the gradient of the content.
        /// </summary>
        public UIGradient ContentGradient
        {
            get => this.contentGradient.GetValue();
            set
            {
                // Same pattern as the inner border gradient: the incoming gradient is invalidated,
                // stored, and the content atom of the active family is rebuilt with its atom id,
                // or -1 when it is null.
                value?.InvalidateBufferContent();
                this.contentGradient.SetValue(value);
                SetupContentAtoms();
            }
        }

        /// <summary>
        /// Gets or sets the color of the contour.
        /// </summary>
        public Color ContourColor
        {
            get => this.contourColor;
            set
            {
                if(this.contourColor != value)
                {
                    this.contourColor = value;
                    SetupContourAtom();
                }
            }
        }

        /// <summary>
        /// Gets or sets the gradient of the contour.
        /// </summary>
        public UIGradient ContourGradient
        {
            get => this.contourGradient.GetValue();
            set
            {
                // The contour atom picks up this gradient's atom id. In shape mode the atom also
                // resolves the stroke material again.
                value?.InvalidateBufferContent();
                this.contourGradient.SetValue(value);
                SetupContourAtom();
            }
        }

        /// <summary>
        /// Gets or sets the thickness of the contour.
        /// </summary>
        public float ContourThickness
        {
            get => this.contourThickness;
            set
            {
                if(Mathf.Approximately(this.contourThickness, value) == false)
                {
                    // In shape mode the new thickness reaches the material overrides only when
                    // ComputeRectsAndSetupAllAtoms runs at the next Render. The immediate rebuild
                    // updates only skipContour. In squircle mode it becomes the atom's stroke
                    // width at once.
                    this.contourThickness = value;
                    SetupContourAtom();
                }
            }
        }

        /// <summary>
        /// Gets or sets the icon's texture.
        /// </summary>
        public UITexture IconTexture
        {
            get => this.iconTexture;
            set
            {
                // Size is requested on the new texture before the icon atom is rebuilt. The icon
                // rect comes from iconWidthHeight, not from the texture, so the texture's own
                // dimensions never change the layout.
                this.iconTexture = value;
                this.iconTexture.RequestSize();
                SetupImageRectAtom();
            }
        }

        /// <summary>
        /// Gets or sets the icon's color.
        /// </summary>
        public Color IconColor
        {
            get => this.iconColor;
            set
            {
                // An alpha at or below float.Epsilon sets skipIcon when the atom is rebuilt, which
                // hides the icon in both render modes.
                if(this.iconColor != value)
                {
                    this.iconColor = value;
                    SetupImageRectAtom();
                }
            }
        }

        /// <summary>
        /// Fixed icon size in local units, centered in the content rect by
        /// ComputeRectsAndSetupAllAtoms. With the zero default the icon rect has no area until a
        /// size is set.
        /// </summary>
        [SerializeField]
        [UIVector2("Width :", "Height :", 50f, 50f)]
        private Vector2 iconWidthHeight = Vector2.zero;

        /// <summary>
        /// Shifts the centered icon: x moves by left minus right and y moves by top minus bottom.
        /// Equal opposite margins cancel out, e.g. left 6 and right 6 give no shift.
        /// </summary>
        [SerializeField]
        private RectMargins iconMargins = RectMargins.None;

        /// <summary>
        /// Gets or sets the icon's left margin.
        /// </summary>
        private float IconLeftMargin
        {
            get => this.iconMargins.Left;
            set
            {
                // The margins are read into a local, changed and written back as a whole. Because
                // margins move the icon, a change recomputes every rect and rebuilds all atoms
                // instead of one.
                if(Mathf.Approximately(this.iconMargins.Left, value) == false)
                {
                    RectMargins margins = this.iconMargins;
                    margins.Left = value;
                    this.iconMargins = margins;
                    this.ComputeRectsAndSetupAllAtoms();
                }
            }
        }

        /// <summary>
        /// Gets or sets the icon's right margin.
        /// </summary>
        private float IconRightMargin
        {
            get => this.iconMargins.Right;
            set
            {
                // Same copy, edit and write-back as the left margin. In the shown code this
                // private property is reached through the IconRightMargin mutator and by
                // ComputeRectsAndSetupAllAtoms.
                if(Mathf.Approximately(this.iconMargins.Right, value) == false)
                {
                    RectMargins margins = this.iconMargins;
                    margins.Right = value;
                    this.iconMargins = margins;
                    this.ComputeRectsAndSetupAllAtoms();
                }
            }
        }
        
        /// <summary>
        /// Gets or sets the icon's top margin.
        /// </summary>
        private float IconTopMargin
        {
            get => this.iconMargins.Top;
            set
            {
                // Same pattern for the top margin, which adds to the icon's y offset.
                if(Mathf.Approximately(this.iconMargins.Top, value) == false)
                {
                    RectMargins margins = this.iconMargins;
                    margins.Top = value;
                    this.iconMargins = margins;
                    this.ComputeRectsAndSetupAllAtoms();
                }
            }
        }

        /// <summary>
        /// Gets or sets the icon's bottom margin.
        /// </summary>
        private float IconBottomMargin
        {
            get => this.iconMargins.Bottom;
            set
            {
                // Same pattern for the bottom margin, which subtracts from the icon's y offset.
                if(Mathf.Approximately(this.iconMargins.Bottom, value) == false)
                {
                    RectMargins margins = this.iconMargins;
                    margins.Bottom = value;
                    this.iconMargins = margins;
                    this.ComputeRectsAndSetupAllAtoms();
                }
            }
        }
        #endregion

        #region --- Shape Properties
        /// <summary>
        /// This single test selects the family everywhere: shape-textured rect atoms when the shape
        /// texture is defined, squircle atoms otherwise. Render, SetupAllAtoms and every per-layer
        /// dispatcher branch on it.
        /// </summary>
        private bool ShouldRenderShape
        {
            get
            {
                UITexture _ = this.shape;
                return this.shape.IsDefined;
            }
        }
        #endregion

        #region --- Public methods
        /// <summary>
        /// Applies game data in this order: icon, then the content gradient filled from the empire
        /// index with its line angle set to 1.5π, then the inner border set to the empire's
        /// secondary color, and finally the style tags for the target type and dead state. The icon
        /// is passed by ref but is only read.
        /// </summary>
        public void Refresh(ref EmpireInfo empireInfo, BombardTargetEntityType bombardTargetEntityType, ref UITexture icon, bool isDead, bool instant = false)
        {
            this.IconTexture = icon;
            // The empire colors are written into the cached gradient instance rather than a new
            // one. Every call reuses and refills that same object, which stays the
            // ContentGradient.
            Utils.GameUtils.FillEmpireGradient(empireInfo.EmpireIndex, empireBackgroundGradientCache, false);
            empireBackgroundGradientCache.LineAngle = 1.5f * Mathf.PI;
            // Assigning through the property invalidates the refilled gradient's buffer and
            // rebuilds the content atom, so the new colors are picked up.
            this.ContentGradient = this.empireBackgroundGradientCache;
            this.InnerBorderColor = empireInfo.SecondaryColor;
            RefreshStyle(bombardTargetEntityType, isDead, instant);
        }
        #endregion

        #region --- UIBehaviour methods
        protected override void Load()
        {
            base.Load();
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            // Edits to serialized fields take effect only after the widget has loaded. Before that
            // the atoms may not exist yet, so nothing is recomputed.
            if(this.Loaded == false)
                return;

            // After recomputing all rects and atoms, the inner border and content gradients are
            // marked invalid so that inspector edits to them are picked up.
            ComputeRectsAndSetupAllAtoms();
            this.InnerBorderGradient?.InvalidateBufferContent();
            this.ContentGradient?.InvalidateBufferContent();
        }
        #endregion

        #region --- UIWidget methods
        /// <summary>
        /// Both a rect and a squircle atom are allocated for every layer, whichever family is in
        /// use, so changing Shape at runtime needs no new allocation. The icon only has a rect
        /// atom.
        /// </summary>
        protected override void AllocateAtoms()
        {
            this.outerBorderRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.outerBorderSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            this.innerBorderRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.innerBorderSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            this.contentRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.contentSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            this.contourRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
            this.contourSquircleId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            this.iconRectId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
        }
        /// <summary>
        /// Releases each of the nine ids allocated in AllocateAtoms, passing each one by ref to its
        /// container.
        /// </summary>
        protected override void DeallocateAtoms()
        {
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.outerBorderRectId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.outerBorderSquircleId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.innerBorderRectId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.innerBorderSquircleId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.contentRectId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.contentSquircleId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.contourRectId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref this.contourSquircleId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref this.iconRectId);
        }
        /// <summary>
        /// Layout is recomputed on every render. Changes that move rects, such as transform size,
        /// thicknesses or icon size, therefore appear here even though their setters refresh at
        /// most one atom.
        /// </summary>
        protected override void Render(UIPrimitiveDrawer drawer)
        {
            ComputeRectsAndSetupAllAtoms();
            
            if(this.ShouldRenderShape)
                RenderItemWithShape(drawer);
            else
                RenderItemWithSquircle(drawer);

            // The icon is drawn after the layers in both modes, with the icon material and alpha
            // blending. Only its color's alpha can skip it.
            if(this.skipIcon == false)
                drawer.Rect(ref this.iconRectId, this.iconTexture, this.iconMaterial.Id, UIBlendType.Alpha);
        }
        #endregion

        #region --- Inner Types
        /// <summary>
        /// Each entry ties a style item identifier to a getter and a setter. The setters go through
        /// the properties, so style-driven changes trigger the same equality checks and atom
        /// rebuilds as assignments in code.
        /// </summary>
        private static class Mutators
        {
            #region Shape
            public static readonly MutatorSet<BombardEntityPortrait, UITexture> Shape = new MutatorSet<BombardEntityPortrait, UITexture>(
                    StyleItemIdentifiers.Shape,
                    (t) => t.Shape,
                    (t, x) => t.Shape = x);
            #endregion
            #region Outer Border
            public static readonly MutatorSet<BombardEntityPortrait, Color> OuterBorderColor = new MutatorSet<BombardEntityPortrait, Color>(
                    StyleItemIdentifiers.OuterBorderColor,
                    (t) => t.outerBorderColor,
                    (t, x) => t.OuterBorderColor = x);
            public static readonly MutatorSet<BombardEntityPortrait, float> OuterBorderThickness = new MutatorSet<BombardEntityPortrait, float>(
                    StyleItemIdentifiers.OuterBorderThickness,
                    (t) => t.outerBorderThickness,
                    (t, x) => t.OuterBorderThickness = x);
            #endregion
            #region Inner Border
            public static readonly MutatorSet<BombardEntityPortrait, Color> InnerBorderColor = new MutatorSet<BombardEntityPortrait, Color>(
                StyleItemIdentifiers.InnerBorderColor,
                (t) => t.innerBorderColor,
                (t, x) => t.InnerBorderColor = x);
            public static readonly MutatorSet<BombardEntityPortrait, UIGradient> InnerBorderGradient = new MutatorSet<BombardEntityPortrait, UIGradient>(
                    StyleItemIdentifiers.InnerBorderGradient,
                    (t) => t.InnerBorderGradient,
                    (t, x) => t.InnerBorderGradient = x);
            public static readonly MutatorSet<BombardEntityPortrait, float> InnerBorderThickness = new MutatorSet<BombardEntityPortrait, float>(
                    StyleItemIdentifiers.InnerBorderThickness,
                    (t) => t.innerBorderThickness,
                    (t, x) => t.InnerBorderThickness = x);
            #endregion
            #region Content
            public static readonly MutatorSet<BombardEntityPortrait, Color> ContentColor = new MutatorSet<BombardEntityPortrait, Color>(
                    StyleItemIdentifiers.ContentColor,
                    (t) => t.contentColor,
                    (t, x) => t.ContentColor = x);
            public static readonly MutatorSet<BombardEntityPortrait, UIGradient> ContentGradient = new MutatorSet<BombardEntityPortrait, UIGradient>(
                    StyleItemIdentifiers.ContentGradient,
                    (t) => t.ContentGradient,
                    (t, x) => t.ContentGradient = x);
            #endregion
            #region Contour
            public static readonly MutatorSet<BombardEntityPortrait, Color> ContourColor = new MutatorSet<BombardEntityPortrait, Color>(
                    StyleItemIdentifiers.ContourColor,
                    (t) => t.ContourColor,
                    (t, x) => t.ContourColor = x);
            public static readonly MutatorSet<BombardEntityPortrait, UIGradient> ContourGradient = new MutatorSet<BombardEntityPortrait, UIGradient>(
                    StyleItemIdentifiers.ContourGradient,
                    (t) => t.ContourGradient,
                    (t, x) => t.ContourGradient = x);
            public static readonly MutatorSet<BombardEntityPortrait, float> ContourThickness = new MutatorSet<BombardEntityPortrait, float>(
                    StyleItemIdentifiers.ContourThickness,
                    (t) => t.ContourThickness,
                    (t, x) => t.ContourThickness = x);
            #endregion
            #region Icon
            public static readonly MutatorSet<BombardEntityPortrait, Color> IconColor = new MutatorSet<BombardEntityPortrait, Color>(
                    StyleItemIdentifiers.IconColor,
                    (t) => t.iconColor,
                    (t, x) => t.IconColor = x);
            /// <summary>
            /// The icon margins are bound to the generic LeftMargin, RightMargin, TopMargin and
            /// BottomMargin style identifiers, not icon-specific ones.
            /// </summary>
            public static readonly MutatorSet<BombardEntityPortrait, float> IconLeftMargin = new MutatorSet<BombardEntityPortrait, float>(
                    StyleItemIdentifiers.LeftMargin,
                    (t) => t.IconLeftMargin,
                    (t, x) => t.IconLeftMargin = x);
            public static readonly MutatorSet<BombardEntityPortrait, float> IconRightMargin = new MutatorSet<BombardEntityPortrait, float>(
                    StyleItemIdentifiers.RightMargin,
                    (t) => t.IconRightMargin,
                    (t, x) => t.IconRightMargin = x);
            public static readonly MutatorSet<BombardEntityPortrait, float> IconTopMargin = new MutatorSet<BombardEntityPortrait, float>(
                    StyleItemIdentifiers.TopMargin,
                    (t) => t.IconTopMargin,
                    (t, x) => t.IconTopMargin = x);
            public static readonly MutatorSet<BombardEntityPortrait, float> IconBottomMargin = new MutatorSet<BombardEntityPortrait, float>(
                    StyleItemIdentifiers.BottomMargin,
                    (t) => t.IconBottomMargin,
                    (t, x) => t.IconBottomMargin = x);
            #endregion
        }
        #endregion

        #region --- Styling
        /// <summary>
        /// Registers all sixteen entries of Mutators with the receiver. The gradient entries use
        /// the Add overload with a single type argument; the others also pass the value type.
        /// </summary>
        [MutatorsProvider]
        private static void LoadStyles(MutatorsReceiver receiver)
        {
            // Shape
            receiver.Add<BombardEntityPortrait, UITexture>(Mutators.Shape);
            // Outer Border
            receiver.Add<BombardEntityPortrait, Color>(Mutators.OuterBorderColor);
            receiver.Add<BombardEntityPortrait, float>(Mutators.OuterBorderThickness);
            // Inner Border
            receiver.Add<BombardEntityPortrait, Color>(Mutators.InnerBorderColor);
            receiver.Add<BombardEntityPortrait>(Mutators.InnerBorderGradient);
            receiver.Add<BombardEntityPortrait, float>(Mutators.InnerBorderThickness);
            // Content
            receiver.Add<BombardEntityPortrait, Color>(Mutators.ContentColor);
            receiver.Add<BombardEntityPortrait>(Mutators.ContentGradient);
            // Contour
            receiver.Add<BombardEntityPortrait, Color>(Mutators.ContourColor);
            receiver.Add<BombardEntityPortrait>(Mutators.ContourGradient);
            receiver.Add<BombardEntityPortrait, float>(Mutators.ContourThickness);
            // Icon
            receiver.Add<BombardEntityPortrait, Color>(Mutators.IconColor);
            receiver.Add<BombardEntityPortrait, float>(Mutators.IconLeftMargin);
            receiver.Add<BombardEntityPortrait, float>(Mutators.IconRightMargin);
            receiver.Add<BombardEntityPortrait, float>(Mutators.IconTopMargin);
            receiver.Add<BombardEntityPortrait, float>(Mutators.IconBottomMargin);
        }
        #endregion

        #region --- Internal methods
        /// <summary>
        /// All four layers draw the same shape texture, each stretched over its own rect. The first
        /// three use the serialized shapeMaterial with alpha blending. The contour uses the
        /// material resolved in SetupContourRectAtom, which Render has already run through
        /// ComputeRectsAndSetupAllAtoms before this draw.
        /// </summary>
        private void RenderItemWithShape(UIPrimitiveDrawer drawer)
        {
            if (this.skipOuterBorder == false)
                drawer.Rect(ref this.outerBorderRectId, this.shape, this.shapeMaterial.Id, UIBlendType.Alpha);

            if (this.skipInnerBorder == false)
                drawer.Rect(ref this.innerBorderRectId, this.shape, this.shapeMaterial.Id, UIBlendType.Alpha);

            if (this.skipContent == false)
                drawer.Rect(ref this.contentRectId, this.shape, this.shapeMaterial.Id, UIBlendType.Alpha);

            // The contour covers the content rect and carries the stroke material overrides, so it
            // uses the resolved material instead of shapeMaterial.
            if (this.skipContour == false)
                drawer.Rect(ref this.contourRectId, this.shape, this.contourResolvedMaterial);

        }
        /// <summary>
        /// Squircle atoms carry their own color, corner radii and stroke width. A layer is skipped
        /// if its flag was set during setup, e.g. an outer border with thickness 0 or a contour
        /// with alpha 0.
        /// </summary>
        private void RenderItemWithSquircle(UIPrimitiveDrawer drawer)
        {
            if(this.skipOuterBorder == false)
                drawer.Squircle(ref this.outerBorderSquircleId);

            if(this.skipInnerBorder == false)
                drawer.Squircle(ref this.innerBorderSquircleId);

            if(this.skipContent == false)
                drawer.Squircle(ref this.contentSquircleId);
            
            if(this.skipContour == false)
                drawer.Squircle(ref this.contourSquircleId);
        }

        /// <summary>
        /// Builds the set of additional style tags and hands it to the style controller. For None
        /// and NavalSupport it returns before touching the accumulator, so the controller is not
        /// called at all.
        /// </summary>
        private void RefreshStyle(BombardTargetEntityType bombardTargetEntityType, bool isDead, bool instant = false)
        {
            ref var controller = ref this.StyleController;

            if (bombardTargetEntityType == BombardTargetEntityType.None ||
                bombardTargetEntityType == BombardTargetEntityType.NavalSupport)
                return;

            // The accumulator lives on Utils.DataUtils rather than on this widget. It is cleared
            // first so tags left by an earlier use do not end up in this set.
            Utils.DataUtils.AdditionalTagAcc.Clear();

            StaticString typeTag = PresentationUtils.MilitaryForce.GetBombardTargetEntityTypeTag(bombardTargetEntityType);

            // A null or empty type tag is left out. The set can then hold only the Dead tag, or
            // nothing at all.
            if (StaticString.IsNullOrEmpty(typeTag) == false)
                Utils.DataUtils.AdditionalTagAcc.Add(typeTag);

            if (isDead == true)
                Utils.DataUtils.AdditionalTagAcc.Add(StyleAdditionalTagsIdentifiers.Dead);

            // The accumulator is passed by ref together with instant, which defaults to false when
            // Refresh is called without it.
            controller.SetAdditionalTags(ref Utils.DataUtils.AdditionalTagAcc, instant);
        }
        #endregion

        #region --- Compute
        /// <summary>
        /// Derives the nested rects. The outer rect keeps the shape texture's aspect ratio and is
        /// centered. The inner border rect is inset by the outer thickness on each side, and the
        /// content rect by the inner thickness. Example: a 100×100 local rect with a 200×100 shape
        /// gives outer height 100×(100/200)=50 at y=50−25=25; thicknesses 3 and 2 then give an
        /// inner rect of 94×44 and a content rect of 90×40.
        /// </summary>
        private void ComputeRectsAndSetupAllAtoms()
        {
            Rect finalRect = this.UITransform.LocalRect;
            this.outerBorderRect = finalRect;

            // Size is requested only while the shape is not loaded. The WidthHeight read right
            // after is used as it is.
            if (this.shape.Loaded == false)
            {
                this.shape.RequestSize();
            }
            Vector2 shapeWidthHeight = this.shape.WidthHeight;

            // Equal sides, including both zero, keep the full local rect. Otherwise the longer
            // side fills it and the shorter one is scaled by the ratio and centered.
            if (shapeWidthHeight.x != shapeWidthHeight.y)
            {
                if (shapeWidthHeight.x > shapeWidthHeight.y)
                {
                    this.outerBorderRect.height = this.outerBorderRect.width * (shapeWidthHeight.y / shapeWidthHeight.x);
                    this.outerBorderRect.y = finalRect.height / 2f - this.outerBorderRect.height / 2f;
                }
                else
                {
                    // Portrait example: a 50×100 shape in a 100×100 rect gives width 100×0.5=50
                    // and x=50−25=25.
                    this.outerBorderRect.width = this.outerBorderRect.height * (shapeWidthHeight.x / shapeWidthHeight.y);
                    this.outerBorderRect.x = finalRect.width / 2f - this.outerBorderRect.width / 2f;
                }
            }
            // Each inset removes the thickness from both sides. If the thickness is more than half
            // a side, xMin passes xMax and the rect gets a negative width or height, since nothing
            // here clamps it.
            this.innerBorderRect = outerBorderRect;
            this.innerBorderRect.xMin += this.outerBorderThickness;
            this.innerBorderRect.xMax -= this.outerBorderThickness;
            this.innerBorderRect.yMin += this.outerBorderThickness;
            this.innerBorderRect.yMax -= this.outerBorderThickness;

            this.contentRect = this.innerBorderRect;
            this.contentRect.xMin += this.innerBorderThickness;
            this.contentRect.xMax -= this.innerBorderThickness;
            this.contentRect.yMin += this.innerBorderThickness;
            this.contentRect.yMax -= this.innerBorderThickness;

            // The contour stroke goes into the material overrides: the thickness as
            // StrokeThickness and its negation as StrokeOffset. Only the contour rect atom
            // references these overrides, so they apply in shape mode only.
            this.contourMaterialOverrides.SetFloatValue(UIMaterialUtils.StrokeThickness, this.contourThickness);
            this.contourMaterialOverrides.SetFloatValue(UIMaterialUtils.StrokeOffset, -this.contourThickness);

            this.iconRect = this.contentRect;
            // Centers the icon in the content rect. Example: content xMin 5 and width 90 with icon
            // width 40 gives xMin 5+45−20=30 and xMax 70.
            this.iconRect.xMin = this.contentRect.xMin + this.contentRect.width / 2f - this.iconWidthHeight.x / 2f;
            this.iconRect.xMax = this.iconRect.xMin + this.iconWidthHeight.x;
            this.iconRect.yMin = this.contentRect.yMin + this.contentRect.height / 2f - this.iconWidthHeight.y / 2f;
            this.iconRect.yMax = this.iconRect.yMin + this.iconWidthHeight.y;
            // Apply margins
            this.iconRect.x += (this.IconLeftMargin - this.IconRightMargin);
            // Example: top margin 4 and bottom margin 0 move the icon by +4 on y. The x shift on
            // the line above works the same way with left minus right.
            this.iconRect.y += (this.IconTopMargin - this.IconBottomMargin);

            // Runs after every rect is final, because each Setup*Atom copies the current rect into
            // its atom data.
            SetupAllAtoms();
        }
        #endregion

        #region --- Setup Methods
        /// <summary>
        /// The icon atom is always rebuilt, then only the family that ShouldRenderShape selects.
        /// The other family's atoms keep whatever data they held last.
        /// </summary>
        private void SetupAllAtoms()
        {
            SetupImageRectAtom();
            SetupAllShapeAtomsIfNecessary();
            SetupAllSquircleAtomIfNecessary();
        }
        /// <summary>
        /// Only setup shape atoms if UITexture is defined
        /// </summary>
        private void SetupAllShapeAtomsIfNecessary()
        {
            // An undefined shape leaves the rect atoms untouched. The squircle family is set up
            // instead.
            if(this.ShouldRenderShape == false)
                return;

            SetupOuterBorderRectAtom();
            SetupInnerBorderRectAtom();
            SetupContentRectAtom();
            SetupContourRectAtom();
        }
        /// <summary>
        /// Only setup atoms if UITexture is 'none'
        /// </summary>
        private void SetupAllSquircleAtomIfNecessary()
        {
            // A defined shape leaves the squircle atoms untouched, because Render draws the rect
            // atoms instead.
            if(this.ShouldRenderShape == true)
                return;

            SetupOuterBorderSquircleAtom();
            SetupInnerBorderSquircleAtom();
            SetupContentSquircleAtom();
            SetupContourSquircleAtom();
        }

        /// <summary>
        /// Per-layer dispatcher used by the single-property setters to rebuild just one atom in the
        /// active family.
        /// </summary>
        private void SetupOuterBorderAtom()
        {
            if(this.ShouldRenderShape == true)
                SetupOuterBorderRectAtom();
            else
                SetupOuterBorderSquircleAtom();
        }
        private void SetupInnerBorderAtom()
        {
            if(this.ShouldRenderShape == true)
                SetupInnerBorderRectAtom();
            else
                SetupInnerBorderSquircleAtom();
        }
        private void SetupContentAtoms()
        {
            if(this.ShouldRenderShape == true)
                SetupContentRectAtom();
            else
                SetupContentSquircleAtom();
        }
        private void SetupContourAtom()
        {
            if (this.ShouldRenderShape == true)
                SetupContourRectAtom();
            else
                SetupContourSquircleAtom();
        }

        private void SetupOuterBorderRectAtom()
        {
            // In shape mode the outer border is hidden only by alpha; its thickness matters only
            // through the insets of the inner rects. GradientId -1 means this layer never uses a
            // gradient.
            this.shape.RequestSize();
            // float.Epsilon is the smallest positive float, so in practice only an alpha of
            // exactly zero or below skips the layer.
            this.skipOuterBorder = this.outerBorderColor.a <= float.Epsilon;
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Color = this.outerBorderColor,
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.outerBorderRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = shape.Coordinates,
                StrokeWidth = -1f,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.outerBorderRectId, ref data);
        }
        private void SetupOuterBorderSquircleAtom()
        {
            // In squircle mode either a zero thickness or a zero alpha hides the layer. The
            // thickness becomes the stroke width, all four corners use cornerRadius, and the
            // texture coordinates come from UITexture.White instead of the shape.
            this.skipOuterBorder = this.outerBorderThickness <= float.Epsilon || this.outerBorderColor.a <= float.Epsilon;
            UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
            {
                Color = this.outerBorderColor,
                CornerRadiuses = new Vector4(cornerRadius, cornerRadius, cornerRadius, cornerRadius),
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.outerBorderRect,
                Texcoords = UITexture.White.Coordinates,
                StrokeWidth = this.outerBorderThickness,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
            };
            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.outerBorderSquircleId, ref data);
        }

        private void SetupInnerBorderRectAtom()
        {
            this.shape.RequestSize();
            // Same rule as the outer border: in shape mode only alpha hides this layer. Unlike the
            // outer border, it uses the inner border gradient when one is set.
            this.skipInnerBorder = this.innerBorderColor.a <= float.Epsilon;
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Color = this.innerBorderColor,
                GradientId = this.InnerBorderGradient != null ? this.InnerBorderGradient.GetAtomId().Index : -1,
                MaterialPropertyOverridesId = -1,
                Position = this.innerBorderRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = shape.Coordinates,
                StrokeWidth = -1f,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.innerBorderRectId, ref data);
        }
        private void SetupInnerBorderSquircleAtom()
        {
            // Squircle inner border: drawn on innerBorderRect, with innerBorderThickness as the
            // stroke width and the gradient id when one is set.
            this.skipInnerBorder = this.innerBorderThickness <= float.Epsilon || this.innerBorderColor.a <= float.Epsilon;
            UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
            { 
                Color = this.innerBorderColor,
                CornerRadiuses = new Vector4(cornerRadius, cornerRadius, cornerRadius, cornerRadius),
                GradientId = this.InnerBorderGradient != null ? this.InnerBorderGradient.GetAtomId().Index : -1,
                MaterialPropertyOverridesId = -1,
                Position = this.innerBorderRect,
                StrokeWidth = this.innerBorderThickness,
                Texcoords = UITexture.White.Coordinates,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
            };
            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.innerBorderSquircleId, ref data);
        }

        private void SetupContentRectAtom()
        {
            this.shape.RequestSize();
            // Only alpha hides the content. It takes the content gradient's atom id when present,
            // which is how the empire gradient set by Refresh reaches the screen.
            this.skipContent = this.ContentColor.a <= float.Epsilon;
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Color = this.ContentColor,
                GradientId = this.ContentGradient != null ? this.ContentGradient.GetAtomId().Index : -1,
                MaterialPropertyOverridesId = -1,
                Position = this.contentRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = shape.Coordinates,
                StrokeWidth = -1f,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.contentRectId, ref data);
        }
        private void SetupContentSquircleAtom()
        {
            // Unlike the border squircles, the content squircle gets stroke width -1 instead of a
            // thickness, and it is positioned on contentRect.
            this.skipContent = this.contentColor.a <= float.Epsilon;
            UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
            {
                Color = this.contentColor,
                CornerRadiuses = new Vector4(cornerRadius, cornerRadius, cornerRadius, cornerRadius),
                GradientId = this.ContentGradient != null ? this.ContentGradient.GetAtomId().Index : -1,
                MaterialPropertyOverridesId = -1,
                Position = this.contentRect,
                Texcoords = UITexture.White.Coordinates,
                StrokeWidth = -1f,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
            };
            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.contentSquircleId, ref data);
        }

        private void SetupContourRectAtom()
        {
            MaterialPropertyFieldInfo[] contoursMaterialPropertyFieldInfo;
            // The distance-field stroke material for rects is resolved on every setup and kept for
            // RenderItemWithShape. The returned field infos are used below to get the overrides
            // atom id, so the atom carries the stroke values written in
            // ComputeRectsAndSetupAllAtoms.
            this.contourResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, UIBlendType.Alpha, UIMaterialUtils.DistanceFieldStroke.Id, out contoursMaterialPropertyFieldInfo);
            this.shape.RequestSize();
            this.skipContour = this.contourThickness <= float.Epsilon || this.contourColor.a <= float.Epsilon;
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Color = this.contourColor,
                GradientId = this.ContourGradient != null ? this.ContourGradient.GetAtomId().Index : -1,
                Position = this.contentRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = shape.Coordinates,
                StrokeWidth = -1f,
                MaterialPropertyOverridesId = contourMaterialOverrides.GetAtomId(contoursMaterialPropertyFieldInfo).Index,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.contourRectId, ref data);

        }
        private void SetupContourSquircleAtom()
        {
            // Either a zero thickness or a zero alpha hides the contour. In squircle mode the
            // thickness goes straight into StrokeWidth, and the material overrides are not used
            // (-1).
            this.skipContour = this.contourThickness <= float.Epsilon || this.contourColor.a <= float.Epsilon;
            UIPrimitiveSquircleData data = new UIPrimitiveSquircleData
            {
                Color = this.contourColor,
                CornerRadiuses = new Vector4(cornerRadius, cornerRadius, cornerRadius, cornerRadius),
                GradientId = this.ContourGradient != null ? this.ContourGradient.GetAtomId().Index : -1,
                MaterialPropertyOverridesId = -1,
                Position = this.contentRect,
                StrokeWidth = this.contourThickness,
                Texcoords = UITexture.White.Coordinates,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
            };
            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.contourSquircleId, ref data);
        }

        private void SetupImageRectAtom()
        {
            // Size is requested on the icon texture every time this runs. The atom is tinted by
            // IconColor, has no gradient, and is positioned on iconRect.
            this.iconTexture.RequestSize();
            this.skipIcon = this.iconColor.a <= float.Epsilon;
            UIPrimitiveRectData data = new UIPrimitiveRectData
            {
                Color = this.IconColor,
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = this.iconRect,
                TexTransform = AffineTransform2d.Identity,
                TransformId = this.UITransform.MatrixAtomId.Index,
                Texcoords = iconTexture.Coordinates,
                StrokeWidth = -1f,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0
            };
            UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.iconRectId, ref data);
        }
        #endregion

        #region --- Fields
        /// <summary>
        /// Shape of the widget.
        /// </summary>
        [Header("Shape")]
        [SerializeField]
        private UITexture shape = UITexture.None;
        /// <summary>
        /// Material id of the widget.
        /// </summary>
        [SerializeField, UIMaterialId(UIPrimitiveType.Rect)] private UIMaterialId shapeMaterial;
        /// <summary>
        /// Corner radius of the shape
        /// </summary>
        [SerializeField]
        private float cornerRadius;

        /// <summary>
        /// The color of the border on the outer side of the widget.
        /// </summary>
        [Header("Outer Border")]
        [SerializeField]
        private Color outerBorderColor = Color.white;
        /// <summary>
        /// Size of the border on the outer side of teh widget.
        /// </summary>
        [SerializeField]
        private float outerBorderThickness = 3;
        /// <summary>
        /// Color of the border placed above the content and contour graphics.
        /// </summary>
        [Header("Inner Border")]
        [SerializeField]
        private Color innerBorderColor = Color.white;
        /// <summary>
        /// Gradient of the inner border.
        /// </summary>
        [SerializeField]
        private UIGradient.Reference innerBorderGradient;
        /// <summary>
        /// Thickness of the border placed above the content and contour graphics.
        /// </summary>
        [SerializeField]
        private float innerBorderThickness = 2;

        /// <summary>
        /// Color of the content, placed below insideInnerBorder but above insideOuterBorder graphics.
        /// </summary>
        [Header("Content")]
        [SerializeField]
        private Color contentColor = Color.white;
        /// <summary>
        /// Gradient of the content.
        /// </summary>
        [SerializeField]
        private UIGradient.Reference contentGradient;
        /// <summary>
        /// Color of the thin outter outline placed above the content.
        /// </summary>
        [Header("Contour")]
        [SerializeField]
        private Color contourColor = Color.white;
        /// <summary>
        /// Gradient of the contour.
        /// </summary>
        [SerializeField]
        private UIGradient.Reference contourGradient;
        /// <summary>
        /// Thickness of the thin outter outline placed above the content.
        /// </summary>
        [SerializeField]
        private float contourThickness = 2;

        /// <summary>
        /// Overriden material used to draw the contour with the design contour style
        /// </summary>
        [NonSerialized]
        private UIMaterialPropertyOverrides contourMaterialOverrides;
        /// <summary>
        /// Set by SetupContourRectAtom and read only by RenderItemWithShape. It stays unset until
        /// the shape-mode contour has been set up once.
        /// </summary>
        private Material contourResolvedMaterial;

        /// <summary>
        /// Texture to be displayed in the content.
        /// </summary>
        [Header("Icon")]
        [SerializeField]
        private UITexture iconTexture = UITexture.None;
        /// <summary>
        /// Color to be use as additive to the content texture.
        /// </summary>
        [SerializeField]
        private Color iconColor = Color.white;
        /// <summary>
        /// Material id of the icon.
        /// </summary>
        [SerializeField]
        [UIMaterialId(UIPrimitiveType.Rect)] private UIMaterialId iconMaterial;

        /// <summary>
        /// Atom ids of the rendered parts.
        /// </summary>
        private UIAtomId outerBorderRectId = UIAtomId.Invalid;
        /// <summary>
        /// Each id stays Invalid until AllocateAtoms runs. The Setup*Atom methods write into them
        /// by ref, and the render methods draw from them.
        /// </summary>
        private UIAtomId outerBorderSquircleId = UIAtomId.Invalid;
        private UIAtomId innerBorderRectId = UIAtomId.Invalid;
        private UIAtomId innerBorderSquircleId = UIAtomId.Invalid;
        private UIAtomId contentRectId = UIAtomId.Invalid;
        private UIAtomId contentSquircleId = UIAtomId.Invalid;
        private UIAtomId contourRectId = UIAtomId.Invalid;
        private UIAtomId contourSquircleId = UIAtomId.Invalid;
        private UIAtomId iconRectId = UIAtomId.Invalid;
        /// <summary>
        /// Rects of the rendered parts.
        /// </summary>
        private Rect outerBorderRect;
        /// <summary>
        /// Derived by ComputeRectsAndSetupAllAtoms on every render. As private fields without
        /// SerializeField, Unity does not save them.
        /// </summary>
        private Rect innerBorderRect;
        private Rect iconRect;
        private Rect contentRect;

        /// <summary>
        /// Flag al the renderings to skip.
        /// </summary>
        private bool skipIcon;
        /// <summary>
        /// Set by the Setup*Atom methods and read by the render methods. Each flag reflects
        /// whichever family of that layer was set up last.
        /// </summary>
        private bool skipOuterBorder;
        private bool skipInnerBorder;
        private bool skipContent;
        private bool skipContour;

        /// <summary>
        /// A single gradient reused by every Refresh call. It is created by the initializer, and
        /// NonSerialized keeps Unity from saving it with the widget.
        /// </summary>
        [System.NonSerialized]
        private UIGradient empireBackgroundGradientCache = new UIGradient();
        #endregion
    }
}
