/*
 * Draws a button-like widget as stacked squircles: a background, a button body, an outer border
 * ring, an inner border ring and a highlight overlay, plus an optional icon rectangle and a
 * centred text label. Bind stores the widget, lays out nested rects from its local rect and builds
 * the ProcessedText label. AllocateAtoms and DeallocateAtoms own the six atom ids, the Setup
 * methods fill them, and Render draws them in a fixed order. Property setters, reached through the
 * Mutators style sets, write a field and then rebuild either one atom or the whole layout,
 * depending on whether the value affects geometry. Text settings are forwarded straight to the
 * ProcessedText when one exists.
 */
using System;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Space;
using Cyrotor.UI.Text;
using UnityEngine;
using Alignment = Cyrotor.UI.Alignment;
using UIGradient = Cyrotor.UI.UIGradient;
using Styles = Cyrotor.UI.Styles;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Renderer attached to a UIWidget through Bind and detached by Unbind; its serialized fields
	/// are the default style values, which the Mutators sets can overwrite at runtime through the
	/// property setters.
	/// </summary>
	[Serializable]
	[ExecuteInEditMode]
    public class SquircleControlWithAdditionalBorderRenderer : IUIWidgetRenderer
    {
        /// <summary>
        /// Style bindings for any widget that exposes this renderer: each MutatorSet pairs a style
        /// item identifier with a getter and a setter on WidgetRenderer, so an applied style value
        /// goes through the renderer's property setters and their atom refresh or relayout. Most
        /// identifiers come from StyleItemIdentifiers; the font family, face, size and inter-letter
        /// spacing ones come from Styles.ItemIdentifiers.
        /// </summary>
        public static class Mutators<TWidget>
		where TWidget : UIComponent, IUIWidgetWithRenderer<SquircleControlWithAdditionalBorderRenderer>
        {
            public static readonly MutatorSet<TWidget, Color> BackgroundColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.BackgroundColor, t => t.WidgetRenderer.BackgroundColor, (t, x) => t.WidgetRenderer.BackgroundColor = x);
            public static readonly MutatorSet<TWidget, float> BackgroundThickness = new MutatorSet<TWidget, float>(StyleItemIdentifiers.BackgroundThickness, t => t.WidgetRenderer.BackgroundThickness, (t, x) => t.WidgetRenderer.BackgroundThickness = x);

            public static readonly MutatorSet<TWidget, Color> ButtonColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.ButtonColor, t => t.WidgetRenderer.ButtonColor, (t, x) => t.WidgetRenderer.ButtonColor = x);
            public static readonly MutatorSet<TWidget, UIGradient> ButtonGradient = new MutatorSet<TWidget, UIGradient>(StyleItemIdentifiers.ButtonGradient, t => t.WidgetRenderer.ButtonGradient, (t, x) => t.WidgetRenderer.ButtonGradient = x);

            public static readonly MutatorSet<TWidget, Color> OuterBorderColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.OuterBorderColor, t => t.WidgetRenderer.OuterBorderColor, (t, x) => t.WidgetRenderer.OuterBorderColor = x);
            public static readonly MutatorSet<TWidget, UIGradient> OuterBorderGradient = new MutatorSet<TWidget, UIGradient>(StyleItemIdentifiers.OuterBorderGradient, t => t.WidgetRenderer.OuterBorderGradient, (t, x) => t.WidgetRenderer.OuterBorderGradient = x);
            public static readonly MutatorSet<TWidget, float> OuterBorderThickness = new MutatorSet<TWidget, float>(StyleItemIdentifiers.OuterBorderThickness, t => t.WidgetRenderer.OuterBorderThickness, (t, x) => t.WidgetRenderer.OuterBorderThickness = x);

            public static readonly MutatorSet<TWidget, Color> InnerBorderColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.InnerBorderColor, t => t.WidgetRenderer.InnerBorderColor, (t, x) => t.WidgetRenderer.InnerBorderColor = x);
            public static readonly MutatorSet<TWidget, UIGradient> InnerBorderGradient = new MutatorSet<TWidget, UIGradient>(StyleItemIdentifiers.InnerBorderGradient, t => t.WidgetRenderer.InnerBorderGradient, (t, x) => t.WidgetRenderer.InnerBorderGradient = x);
            public static readonly MutatorSet<TWidget, float> InnerBorderThickness = new MutatorSet<TWidget, float>(StyleItemIdentifiers.InnerBorderThickness, t => t.WidgetRenderer.InnerBorderThickness, (t, x) => t.WidgetRenderer.InnerBorderThickness = x);

            public static readonly MutatorSet<TWidget, Color> ButtonHighlightColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.ButtonHighlightColor, t => t.WidgetRenderer.ButtonHighlightColor, (t, x) => t.WidgetRenderer.ButtonHighlightColor = x);
            public static readonly MutatorSet<TWidget, UIGradient> ButtonHighlightGradient = new MutatorSet<TWidget, UIGradient>(StyleItemIdentifiers.ButtonHighlightGradient, t => t.WidgetRenderer.ButtonHighlightGradient, (t, x) => t.WidgetRenderer.ButtonHighlightGradient = x);

            public static readonly MutatorSet<TWidget, UITexture> IconTexture = new MutatorSet<TWidget, UITexture>(StyleItemIdentifiers.IconTexture, t => t.WidgetRenderer.IconTexture, (t, x) => t.WidgetRenderer.IconTexture = x);
            public static readonly MutatorSet<TWidget, Color> IconColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.IconColor, t => t.WidgetRenderer.IconColor, (t, x) => t.WidgetRenderer.IconColor = x);
            public static readonly MutatorSet<TWidget, float> IconWidth = new MutatorSet<TWidget, float>(StyleItemIdentifiers.IconWidth, t => t.WidgetRenderer.IconWidth, (t, x) => t.WidgetRenderer.IconWidth = x);
            public static readonly MutatorSet<TWidget, float> IconHeight = new MutatorSet<TWidget, float>(StyleItemIdentifiers.IconHeight, t => t.WidgetRenderer.IconHeight, (t, x) => t.WidgetRenderer.IconHeight = x);
            public static readonly MutatorSet<TWidget, HorizontalAlignment> IconAlignment = new MutatorSet<TWidget, HorizontalAlignment>(StyleItemIdentifiers.IconAlignment, t => t.WidgetRenderer.IconAlignment, (t, x) => t.WidgetRenderer.IconAlignment = x);
            public static readonly MutatorSet<TWidget, Vector2> ContentMargin = new MutatorSet<TWidget, Vector2>(StyleItemIdentifiers.ContentMargin, t => t.WidgetRenderer.ContentMargin, (t, x) => t.WidgetRenderer.ContentMargin = x);

            public static readonly MutatorSet<TWidget, FontFamily> FontFamily = new MutatorSet<TWidget, FontFamily>(Styles.ItemIdentifiers.FontFamily, t => t.WidgetRenderer.FontFamily, (t, x) => t.WidgetRenderer.FontFamily = x);
            public static readonly MutatorSet<TWidget, FontFace> FontFace = new MutatorSet<TWidget, FontFace>(Styles.ItemIdentifiers.FontFace, t => t.WidgetRenderer.FontFace, (t, x) => t.WidgetRenderer.FontFace = x);
            /// <summary>
            /// The getter reads the fontSize backing field directly, which holds the same value as
            /// the FontSize property; the setter goes through the property so that a live
            /// ProcessedText is updated too.
            /// </summary>
            public static readonly MutatorSet<TWidget, uint> FontSize = new MutatorSet<TWidget, uint>(Styles.ItemIdentifiers.FontSize, t => t.WidgetRenderer.fontSize, (t, x) => t.WidgetRenderer.FontSize = x);
            public static readonly MutatorSet<TWidget, Color> TextColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.TextColor, t => t.WidgetRenderer.TextColor, (t, x) => t.WidgetRenderer.TextColor = x);
            public static readonly MutatorSet<TWidget, int> InterLetterAdditionalSpacing = new MutatorSet<TWidget, int>(Styles.ItemIdentifiers.InterLetterAdditionalSpacing, t => t.WidgetRenderer.InterLetterAdditionalSpacing, (t, x) => t.WidgetRenderer.InterLetterAdditionalSpacing = x);

            public static readonly MutatorSet<TWidget, float> CornerRadius = new MutatorSet<TWidget, float>(StyleItemIdentifiers.CornerRadius, t => t.WidgetRenderer.CornerRadius, (t, x) => t.WidgetRenderer.CornerRadius = x);
            /// <summary>
            /// The ShapeMargin style item drives the Margin property, which is the first inset
            /// applied in the layout and so moves every layer.
            /// </summary>
            public static readonly MutatorSet<TWidget, float> ShapeMargin = new MutatorSet<TWidget, float>(StyleItemIdentifiers.ShapeMargin, t => t.WidgetRenderer.Margin, (t, x) => t.WidgetRenderer.Margin = x);
        }

        #region Renderer-Specific Properties
        /// <summary>
        /// Keeps the unlocalized string in the field and, once Bind has created the ProcessedText,
        /// also pushes the localized form to it. Before Bind only the field changes, and
        /// CreateNewProcessedText localizes it later.
        /// </summary>
        public string Text
		{
			get { return this.text; }
			set
			{
				this.text = value;
                if (this.processedText != null)
                    this.processedText.RawText = value.Localize();
			}
		}
        #endregion

        #region Inspector Fields
        /// <summary>
        /// Serialized defaults for each layer. Gradient references may hold no gradient, and in
        /// that case the matching atom gets GradientId -1.
        /// </summary>
        [Header("Background")]
        [SerializeField]
        private Color backgroundColor = new Color(0.0392156877f, 0.0784313753f, 0.117647059f, 0.29803923f);
        /// <summary>
        /// Used twice: as the inset between the background rect and the outer border rect, and as
        /// the stroke width of the background squircle.
        /// </summary>
        [SerializeField]
        private float backgroundThickness = 2f;

        [Header("Button")]
        [SerializeField]
        private Color buttonColor = new Color(0.184313732f, 0.184313732f, 0.2509804f, 0.8509804f);
        [SerializeField]
        private UIGradient.Reference buttonGradient;

        [Header("InnerBorder")]
        [SerializeField]
        private Color innerBorderColor = new Color(1f, 0.874509811f, 0.584313750f, 1f);
        [SerializeField]
        private UIGradient.Reference innerBorderGradient;
        /// <summary>
        /// Changing this value rebuilds only the border atoms. The inner ring is a stroke drawn on
        /// the button rect, and this thickness is not part of any inset.
        /// </summary>
        [SerializeField]
        private float innerBorderThickness = 1f;

        [Header("OuterBorder")]
        [SerializeField]
        private Color outerBorderColor = new Color(1f, 0.874509811f, 0.584313750f, 1f);
        [SerializeField]
        private UIGradient.Reference outerBorderGradient;
        /// <summary>
        /// Insets the button rect from the outer border rect and is also the outer ring's stroke
        /// width, so its setter reruns the whole layout.
        /// </summary>
        [SerializeField]
        private float outerBorderThickness = 1f;

        [Header("Button Overlay")]
        [SerializeField]
        private Color buttonHighlightColor = Color.clear;
        [SerializeField]
        private UIGradient.Reference buttonHighlightGradient;

        [Header("Icon")]
        [SerializeField]
        private UITexture iconTexture = UITexture.None;
		/// <summary>
		/// Restricted to rect primitives. SetupIconRectAtom resolves it with normal blending on
		/// every call, so a changed id takes effect at the next icon refresh.
		/// </summary>
		[SerializeField]
		[UIMaterialId(UIPrimitiveType.Rect)]
        private UIMaterialId iconMaterial;
        /// <summary>
        /// Cached result of that resolution, passed to drawer.Rect in Render; not serialized, and
        /// cleared by Unbind.
        /// </summary>
        [NonSerialized]
        private Material iconResolvedMaterial;
        [SerializeField]
        private Color iconColor = Color.white;
        /// <summary>
        /// Width is stored in x and height in y. A value at or below float.Epsilon in either one
        /// hides the icon and stops it from narrowing the text rect.
        /// </summary>
        [SerializeField]
        [UIVector2("Width :", "Height :", 50f, 50f)]
        private Vector2 iconWidthHeight = new Vector2(22, 22);
        [SerializeField]
        private HorizontalAlignment iconAlignment;
        /// <summary>
        /// The left margin is stored in x and the right margin in y, both measured inward from the
        /// button rect's edges; LeftContentMargin and RightContentMargin each edit one component.
        /// </summary>
        [SerializeField]
        [UIVector2("Left :", "Right :", 50f, 50f)]
        private Vector2 contentMargin = new Vector2(6, 6);

        [Header("Text")]
        [SerializeField]
        private string text = string.Empty;
		[SerializeField]
		private FontFamily fontFamily;
		[SerializeField]
		private FontFace fontFace;
		[SerializeField]
		private uint fontSize = 20;
		[SerializeField]
		private Color textColor = Color.white;
        [SerializeField]
        private int interLetterAdditionalSpacing = 0;
        /// <summary>
        /// Has no setter, so it reaches the label only when CreateNewProcessedText runs, in Bind or
        /// OnValidate.
        /// </summary>
        [SerializeField]
		private FontRenderingMode textRenderingMode;


        [Header("Other")]
        [SerializeField]
		private float margin = 1;
        [SerializeField]
        private float cornerRadius = 2;

        /// <summary>
        /// Created in Bind and replaced in OnValidate. It is null before Bind and after Unbind,
        /// which is why the text setters check it before forwarding.
        /// </summary>
        [NonSerialized]
		private ProcessedText processedText;
        #endregion

        #region Private / Internal Properties
        /// <summary>
        /// Atom handles start out invalid. AllocateAtoms replaces them, and DeallocateAtoms
        /// releases them by reference.
        /// </summary>
        private UIAtomId backgroundSquircleAtomId = UIAtomId.Invalid;
        private UIAtomId buttonSquircleAtomId = UIAtomId.Invalid;
        private UIAtomId buttonHighlightSquircleAtomId = UIAtomId.Invalid;
        private UIAtomId innerBorderSquircleAtomId = UIAtomId.Invalid;
        private UIAtomId outerBorderSquircleAtomId = UIAtomId.Invalid;
        private UIAtomId iconRectAtomId = UIAtomId.Invalid;

		/// <summary>
		/// Layout results written by ComputeRectsAndSetupAllAtoms and read by the Setup methods.
		/// They are in the widget's local space, and each atom carries the widget's matrix atom
		/// index as its TransformId.
		/// </summary>
		private Rect backgroundRect;
        private Rect outerBorderRect;
        private Rect buttonRect;
        private Rect iconRect;
		/// <summary>
		/// textRect reaches the label only through CreateNewProcessedText and
		/// OnUITransformPositionOrSizeChanged. Setters that rerun the layout do not push it to an
		/// existing ProcessedText.
		/// </summary>
		private Rect textRect;

        /// <summary>
        /// Each radius is the next outer radius minus the inset between the two layers, and none of
        /// them is clamped at zero.
        /// </summary>
        private float backgroundCornerRadius;
        private float outerBorderCornerRadius;
        private float buttonCornerRadius;



        /// <summary>
        /// Colour-only setters refresh just their own atom. They still need a bound widget, because
        /// every Setup method reads widget.UITransform.
        /// </summary>
        private Color BackgroundColor
        {
            get { return this.backgroundColor; }
            set
            {
                this.backgroundColor = value;
                this.SetupBackgroundSquircleAtom();
            }
        }

        /// <summary>
        /// Changes the inset of every inner rect, so all geometry and all atoms are recomputed.
        /// </summary>
        private float BackgroundThickness
        {
            get { return this.backgroundThickness; }
            set
            {
                this.backgroundThickness = value;
                this.ComputeRectsAndSetupAllAtoms();
            }
        }

        private Color ButtonColor
        {
            get { return this.buttonColor; }
            set
            {
                this.buttonColor = value;
                this.SetupButtonSquircleAtom();
            }
        }
        /// <summary>
        /// The gradient setters mark the incoming gradient's buffer as stale before storing it,
        /// then refresh the atom that reads the gradient's atom id. A null value is stored as it is
        /// and gives GradientId -1.
        /// </summary>
        public UIGradient ButtonGradient
        {
            get
            {
                return this.buttonGradient.GetValue();
            }
            set
            {
                if (value != null)
                    value.InvalidateBufferContent();
                this.buttonGradient.SetValue(value);
                this.SetupButtonSquircleAtom();
            }
        }

        /// <summary>
        /// Every layer's corner radius derives from this one value, so all atoms are rebuilt.
        /// </summary>
        private float CornerRadius
        {
            get { return this.cornerRadius; }
            set
            {
                this.cornerRadius = value;
                this.ComputeRectsAndSetupAllAtoms();
            }
        }
        /// <summary>
        /// The inner and outer border colours, their gradients and the inner thickness all go
        /// through SetupBorderSquircleAtom, which rewrites both border atoms together.
        /// </summary>
        public Color InnerBorderColor
        {
            get { return this.innerBorderColor; }
            set
            {
                this.innerBorderColor = value;
                this.SetupBorderSquircleAtom();
            }
        }
        public UIGradient InnerBorderGradient
        {
            get
            {
                return this.innerBorderGradient.GetValue();
            }
            set
            {
                if (value != null)
                    value.InvalidateBufferContent();
                this.innerBorderGradient.SetValue(value);
                this.SetupBorderSquircleAtom();
            }
        }
        public float InnerBorderThickness
        {
            get { return this.innerBorderThickness; }
            set
            {
                this.innerBorderThickness = value;
                this.SetupBorderSquircleAtom();
            }
        }
        private Color OuterBorderColor
        {
            get { return this.outerBorderColor; }
            set
            {
                this.outerBorderColor = value;
                this.SetupBorderSquircleAtom();
            }
        }
        private UIGradient OuterBorderGradient
        {
            get
            {
                return this.outerBorderGradient.GetValue();
            }
            set
            {
                if (value != null)
                    value.InvalidateBufferContent();
                this.outerBorderGradient.SetValue(value);
                this.SetupBorderSquircleAtom();
            }
        }
        /// <summary>
        /// Unlike InnerBorderThickness, this value insets the button rect, so it needs a full
        /// relayout rather than a border refresh.
        /// </summary>
        private float OuterBorderThickness
        {
            get { return this.outerBorderThickness; }
            set
            {
                this.outerBorderThickness = value;
                this.ComputeRectsAndSetupAllAtoms();
            }
        }

        private Color ButtonHighlightColor
        {
            get { return this.buttonHighlightColor; }
            set
            {
                this.buttonHighlightColor = value;
                this.SetupButtonHighlightSquircleAtom();
            }
        }
        private UIGradient ButtonHighlightGradient
        {
            get
            {
                return this.buttonHighlightGradient.GetValue();
            }
            set
            {
                if (value != null)
                    value.InvalidateBufferContent();
                this.buttonHighlightGradient.SetValue(value);
                this.SetupButtonHighlightSquircleAtom();
            }
        }
        /// <summary>
        /// Changing the texture or colour refreshes only the icon atom. AnyImage may flip as a
        /// result, but textRect keeps the width from the last layout until a geometry setter or a
        /// transform change recomputes it.
        /// </summary>
        public UITexture IconTexture
        {
            get { return this.iconTexture; }
            set
            {
                this.iconTexture = value;
                this.SetupIconRectAtom();
            }
        }
        public Color IconColor
        {
            get { return this.iconColor; }
            set
            {
                this.iconColor = value;
                this.SetupIconRectAtom();
            }
        }
        /// <summary>
        /// Icon size and alignment move the icon and can change how much of the button the text
        /// rect gives up, so they rerun the full layout.
        /// </summary>
        private float IconWidth
        {
            get { return this.iconWidthHeight.x; }
            set
            {
                this.iconWidthHeight.x = value;
                this.ComputeRectsAndSetupAllAtoms();
            }
        }
        private float IconHeight
        {
            get { return this.iconWidthHeight.y; }
            set
            {
                this.iconWidthHeight.y = value;
                this.ComputeRectsAndSetupAllAtoms();
            }
        }
        private HorizontalAlignment IconAlignment
        {
            get { return this.iconAlignment; }
            set
            {
                this.iconAlignment = value;
                this.ComputeRectsAndSetupAllAtoms();
            }
        }
        private Vector2 ContentMargin
        {
            get { return this.contentMargin; }
            set
            {
                this.contentMargin = value;
                this.ComputeRectsAndSetupAllAtoms();
            }
        }
        private float LeftContentMargin
        {
            get { return this.contentMargin.x; }
            set
            {
                this.contentMargin.x = value;
                this.ComputeRectsAndSetupAllAtoms();
            }
        }
        private float RightContentMargin
        {
            get { return this.contentMargin.y; }
            set
            {
                this.contentMargin.y = value;
                this.ComputeRectsAndSetupAllAtoms();
            }
        }
        /// <summary>
        /// Font setters write the field used when the ProcessedText is next built and, when one
        /// exists, the matching ProcessedText property. They touch neither atoms nor layout.
        /// </summary>
        private FontFamily FontFamily
        {
            get { return this.fontFamily; }
            set
            {
                this.fontFamily = value;
                if (this.processedText != null)
                    this.processedText.FontFamily = value;
            }
        }
        private FontFace FontFace
        {
            get { return this.fontFace; }
            set
            {
                this.fontFace = value;
                if (this.processedText != null)
                    this.processedText.DefaultFontFace = value;
            }
        }
        private uint FontSize
        {
            get { return this.fontSize; }
            set
            {
                this.fontSize = value;
                if (this.processedText != null)
                    this.processedText.UnscaledFontSize = value;
            }
        }
        private Color TextColor
        {
            get { return this.textColor; }
            set
            {
                this.textColor = value;
                if (this.processedText != null)
                    this.processedText.DefaultColor = value;
            }
        }
        private int InterLetterAdditionalSpacing
        {
            get { return this.interLetterAdditionalSpacing; }
            set
            {
                this.interLetterAdditionalSpacing = value;
                if (this.processedText != null)
                    this.processedText.InterLetterAdditionalSpacing = value;
            }
        }
        private float Margin { get { return this.margin; } set { this.margin = value; this.ComputeRectsAndSetupAllAtoms(); } }
        /// <summary>
        /// True only when the icon has positive width and height, a visible alpha and a defined
        /// texture. For example, the default 22x22 white icon qualifies once a defined texture is
        /// set. Both Render and the layout check it.
        /// </summary>
        private bool AnyImage => this.iconWidthHeight.x > float.Epsilon && this.iconWidthHeight.y > float.Epsilon && this.iconColor.a > float.Epsilon && this.iconTexture.IsDefined;
		/// <summary>
		/// A label is drawn only when the raw string is non-empty and the font size is non-zero, so
		/// the empty default draws no text.
		/// </summary>
		private bool AnyText => !string.IsNullOrEmpty(this.text) && this.fontSize != 0;
		#endregion

		#region IUIWidgetRenderer Methods
		/// <summary>
		/// Forwards a resolution change to the label only; atoms and rects are not recomputed here.
		/// </summary>
		public void OnResolutionChanged()
		{
            if (this.processedText != null)
				this.processedText.OnPositioningContextChanged();
        }
        /// <summary>
        /// Set by Bind and dereferenced without checks by the layout and every Setup method.
        /// </summary>
        private UIWidget widget;
        /// <summary>
        /// The order matters: the fullscreen view is loaded before CreateNewProcessedText uses it,
        /// and the rects are computed first so the new label starts from the current textRect.
        /// </summary>
        public void Bind(UIWidget target)
        {
            this.widget = target;
			UIHierarchyManager.Instance.MainFullscreenView.LoadIfNecessary();

            this.ComputeRectsAndSetupAllAtoms();
            this.processedText = CreateNewProcessedText();
		}
		/// <summary>
		/// Drops the widget, the label and the resolved material but leaves the atom ids alone;
		/// DeallocateAtoms releases those.
		/// </summary>
		public void Unbind()
        {
            this.processedText = null;
            this.iconResolvedMaterial = null;
			this.widget = null;
        }
        /// <summary>
        /// Allocates five squircle atoms and one rect atom, one per layer; DeallocateAtoms releases
        /// the same six.
        /// </summary>
        public void AllocateAtoms()
        {
            backgroundSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            buttonSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
           
            innerBorderSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            outerBorderSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();

            buttonHighlightSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();

            iconRectAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
        }
        public void DeallocateAtoms()
        {
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref backgroundSquircleAtomId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref buttonSquircleAtomId);

            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref innerBorderSquircleAtomId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref outerBorderSquircleAtomId);

            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref buttonHighlightSquircleAtomId);

            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref iconRectAtomId);
        }
		/// <summary>
		/// Writes every atom from the current fields and rects. The order of calls here does not
		/// affect drawing, because Render fixes the layer order.
		/// </summary>
		private void SetupAllAtoms()
		{
            this.SetupBackgroundSquircleAtom();
            this.SetupButtonSquircleAtom();
            this.SetupButtonHighlightSquircleAtom();
            this.SetupBorderSquircleAtom();
            this.SetupIconRectAtom();
        }
        /// <summary>
        /// Runs after inspector edits. All four gradients are marked stale. When the widget is
        /// bound and loaded, the layout is redone and the label rebuilt, so that fields edited
        /// directly, such as text or textRenderingMode, take effect.
        /// </summary>
        public void OnValidate()
        {
            if (this.ButtonGradient != null)
                this.ButtonGradient.InvalidateBufferContent();
            if (this.InnerBorderGradient != null)
                this.InnerBorderGradient.InvalidateBufferContent();
            if (this.OuterBorderGradient != null)
                this.OuterBorderGradient.InvalidateBufferContent();
            if (this.ButtonHighlightGradient != null)
                this.ButtonHighlightGradient.InvalidateBufferContent();

			if (this.widget != null && this.widget.Loaded && this.processedText != null)
            {
                this.ComputeRectsAndSetupAllAtoms();
                this.processedText = this.CreateNewProcessedText();
            }

        }
		/// <summary>
		/// Both flags are ignored and the full layout always runs; the label then receives the new
		/// matrix and text rect. This needs a prior Bind, because processedText and widget are used
		/// unchecked.
		/// </summary>
		public void OnUITransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged)
        {
            this.ComputeRectsAndSetupAllAtoms();

            this.processedText.UpdateLocalToGlobalMatrix(this.widget.UITransform.LocalToGlobalMatrix);
            this.processedText.UnscaledLocalRect = this.textRect;
        }
        /// <summary>
        /// Rerunning the icon setup switches between requesting the full texture asset while the
        /// widget is visible and requesting only its size while it is hidden.
        /// </summary>
        public void OnUITransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
        {
            this.SetupIconRectAtom();
        }
		/// <summary>
		/// The draw order sets the stacking: background, button, outer border, inner border, icon,
		/// label, and the highlight last over everything else. The icon, label and highlight are
		/// skipped when they are invisible or empty.
		/// </summary>
		public void Render(UIPrimitiveDrawer drawer)
        {
            drawer.Squircle(ref this.backgroundSquircleAtomId);
            drawer.Squircle(ref this.buttonSquircleAtomId);
            drawer.Squircle(ref this.outerBorderSquircleAtomId);
            drawer.Squircle(ref this.innerBorderSquircleAtomId);

            if (this.AnyImage)
                drawer.Rect(ref this.iconRectAtomId, this.IconTexture, this.iconResolvedMaterial);

            if (this.AnyText)
                drawer.Label(StaticString.Empty, this.processedText);

            if (this.buttonHighlightColor.a > float.Epsilon)
                drawer.Squircle(ref this.buttonHighlightSquircleAtomId);
        }
		/// <summary>
		/// Builds the label in the widget's local space at textRect, with the localized text, the
		/// current font settings and a fixed centre and middle alignment.
		/// </summary>
		private ProcessedText CreateNewProcessedText()
		{
            return new ProcessedText(UIHierarchyManager.Instance.MainFullscreenView, this.widget.UITransform.LocalToGlobalMatrix,
                                          this.textRect, text.Localize(), fontFamily, fontFace, fontSize, textColor,
                                          this.textRenderingMode, new Alignment(HorizontalAlignment.Center, VerticalAlignment.Middle),
                                          true, false, true, 0u, true, false, this.interLetterAdditionalSpacing);
		}
        #endregion


        #region Calculations
        /// <summary>
        /// Builds nested rects from the widget's local rect, each inset on all four sides, and
        /// shrinks each corner radius by the same amount as its inset so the curves stay
        /// concentric. Example with a 100x40 layout rect, margin 1, cornerRadius 10,
        /// backgroundThickness 2 and outerBorderThickness 1: the background is 98x38 with radius 9,
        /// the outer border rect 94x34 with radius 7, and the button rect 92x32 with radius 6.
        /// Requires a bound widget. The BackgroundThickness, OuterBorderThickness, CornerRadius,
        /// Margin, icon size, icon alignment and content margin setters call this. The colour,
        /// gradient and texture setters only refresh their own atom.
        /// </summary>
        private void ComputeRectsAndSetupAllAtoms()
		{
			// Continuing the summary's 100x40 example, the button rect runs from x 4 to 96 and
			// from y 4 to 36; the icon traces below use these edges.
			var layoutRect = this.widget.UITransform.LocalRect;
			this.backgroundRect = layoutRect;
			this.backgroundRect.xMin += this.margin;
			this.backgroundRect.xMax -= this.margin;
			this.backgroundRect.yMin += this.margin;
			this.backgroundRect.yMax -= this.margin;

            // With the field defaults (cornerRadius 2, margin 1, backgroundThickness 2,
            // outerBorderThickness 1), this chain yields radii 1, -1 and -2. In the same way, a
            // rect inverts if the insets add up to more than half the widget's size.
            this.backgroundCornerRadius = this.cornerRadius - this.margin;

            this.outerBorderRect = this.backgroundRect;
            this.outerBorderRect.xMin += this.backgroundThickness;
            this.outerBorderRect.xMax -= this.backgroundThickness;
            this.outerBorderRect.yMin += this.backgroundThickness;
            this.outerBorderRect.yMax -= this.backgroundThickness;

            this.outerBorderCornerRadius = this.backgroundCornerRadius - this.backgroundThickness;

            this.buttonRect = this.outerBorderRect;
            this.buttonRect.xMin += this.outerBorderThickness;
            this.buttonRect.xMax -= this.outerBorderThickness;
            this.buttonRect.yMin += this.outerBorderThickness;
            this.buttonRect.yMax -= this.outerBorderThickness;

            this.buttonCornerRadius = this.outerBorderCornerRadius - this.outerBorderThickness;


            // Both rects start as the full button rect. Only their horizontal edges are adjusted
            // per alignment, and the icon is then centred vertically.
            this.iconRect = this.buttonRect;
            this.textRect = this.buttonRect;

            switch (this.iconAlignment)
            {
                case HorizontalAlignment.Left:
                    // Left: with button xMin 4, a left margin of 6 and width 22, the icon spans 10
                    // to 32, and the text rect's left edge moves from 4 to 32, the icon's right
                    // edge.
                    this.iconRect.xMin += this.contentMargin.x;
                    this.iconRect.xMax = this.iconRect.xMin + this.iconWidthHeight.x;

                    if (this.AnyImage)
                        this.textRect.xMin += Mathf.Abs(this.textRect.xMin - this.iconRect.xMax);
                    break;
                case HorizontalAlignment.Center:
                    // Center: the icon is centred between the two content margins, for example
                    // (4+6 + 96-6)/2 = 50, so a 22-wide icon spans 39 to 61. The text rect keeps
                    // its full width.
                    this.iconRect.xMin = (this.buttonRect.xMin + this.contentMargin.x + (this.buttonRect.xMax - this.contentMargin.y)) * 0.5f - this.iconWidthHeight.x * 0.5f;
                    this.iconRect.xMax = this.iconRect.xMin + this.iconWidthHeight.x;
                    break;
                case HorizontalAlignment.Right:
                    // Right: with button xMax 96 and a right margin of 6, the icon spans 68 to 90.
                    // The text rect gives up only the icon width and ends at 96-22 = 74.
                    this.iconRect.xMax -= this.contentMargin.y;
                    this.iconRect.xMin = this.iconRect.xMax - this.iconWidthHeight.x;

                    if (this.AnyImage)
                        this.textRect.xMax -= Mathf.Abs(this.iconRect.xMax - this.iconRect.xMin);
                    break;
            }
            // An alignment value outside the three cases leaves the icon's horizontal edges equal
            // to the button rect's. Vertically the icon is centred on the button: y 4 to 36 with
            // height 22 gives 9 to 31.
            this.iconRect.yMin = (this.buttonRect.yMin + this.buttonRect.yMax) * 0.5f - this.iconWidthHeight.y * 0.5f;
            this.iconRect.yMax = this.iconRect.yMin + this.iconWidthHeight.y;

            // Rebuilds all atoms so that they pick up the new rects and radii.
            this.SetupAllAtoms();
        }
        #endregion

        #region Atom Setups
        /// <summary>
        /// Background layer: uses the background rect and radius, a stroke width equal to
        /// backgroundThickness, no gradient and the white texture's coordinates.
        /// </summary>
        private void SetupBackgroundSquircleAtom()
        {
            UIPrimitiveSquircleData squircleData;
            squircleData.Color = backgroundColor;
            squircleData.CornerRadiuses = new Vector4(backgroundCornerRadius, backgroundCornerRadius, backgroundCornerRadius, backgroundCornerRadius);
            squircleData.GradientId = -1;
            squircleData.MaterialPropertyOverridesId = -1;
            squircleData.Position = this.backgroundRect;
            squircleData.StrokeWidth = this.backgroundThickness;
            // The rect stays in local space, and the widget's matrix atom index supplies the
            // transform.
            squircleData.TransformId = this.widget.UITransform.MatrixAtomId.Index;
            squircleData.TexTransform = AffineTransform2d.Identity;
            squircleData.Texcoords = UITexture.White.Coordinates;

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref this.backgroundSquircleAtomId, ref squircleData);
        }
        /// <summary>
        /// Button body: covers buttonRect with buttonCornerRadius and StrokeWidth -1, and takes the
        /// gradient's atom index when a gradient is set.
        /// </summary>
        private void SetupButtonSquircleAtom()
        {
            UIPrimitiveSquircleData squircleData;
            squircleData.Color = buttonColor;
            squircleData.CornerRadiuses = new Vector4(buttonCornerRadius, buttonCornerRadius, buttonCornerRadius, buttonCornerRadius);
            squircleData.GradientId = ButtonGradient == null ? -1 : ButtonGradient.GetAtomId().Index;
            squircleData.MaterialPropertyOverridesId = -1;
            squircleData.Position = this.buttonRect;
            squircleData.StrokeWidth = -1;
            squircleData.TransformId = this.widget.UITransform.MatrixAtomId.Index;
            squircleData.TexTransform = AffineTransform2d.Identity;
            squircleData.Texcoords = UITexture.White.Coordinates;

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref buttonSquircleAtomId, ref squircleData);
        }
        
        /// <summary>
        /// Same rect, radius and stroke as the button atom, so the highlight lines up with the
        /// button exactly; only the colour and gradient differ.
        /// </summary>
        private void SetupButtonHighlightSquircleAtom()
        {
            UIPrimitiveSquircleData squircleData;
            squircleData.Color = buttonHighlightColor;
            squircleData.CornerRadiuses = new Vector4(buttonCornerRadius, buttonCornerRadius, buttonCornerRadius, buttonCornerRadius);
            squircleData.GradientId = ButtonHighlightGradient == null ? -1 : ButtonHighlightGradient.GetAtomId().Index;
            squircleData.MaterialPropertyOverridesId = -1;
            squircleData.Position = this.buttonRect;
            squircleData.StrokeWidth = -1;
            squircleData.TransformId = this.widget.UITransform.MatrixAtomId.Index;
            squircleData.TexTransform = AffineTransform2d.Identity;
            squircleData.Texcoords = UITexture.White.Coordinates;

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref buttonHighlightSquircleAtomId, ref squircleData);
        }
        /// <summary>
        /// The inner ring shares the button rect and radius, with stroke innerBorderThickness. The
        /// outer ring sits on outerBorderRect, whose edge lies outerBorderThickness outside the
        /// button rect, and uses the outer radius.
        /// </summary>
        private void SetupBorderSquircleAtom()
        {
            UIPrimitiveSquircleData innerSquircleData;
            innerSquircleData.Color = innerBorderColor;
            innerSquircleData.CornerRadiuses = new Vector4(buttonCornerRadius, buttonCornerRadius, buttonCornerRadius, buttonCornerRadius);
            innerSquircleData.GradientId = InnerBorderGradient == null ? -1 : InnerBorderGradient.GetAtomId().Index;
            innerSquircleData.MaterialPropertyOverridesId = -1;
            innerSquircleData.Position = this.buttonRect;
            innerSquircleData.StrokeWidth = innerBorderThickness;
            innerSquircleData.TransformId = this.widget.UITransform.MatrixAtomId.Index;
            innerSquircleData.TexTransform = AffineTransform2d.Identity;
            innerSquircleData.Texcoords = UITexture.White.Coordinates;

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref innerBorderSquircleAtomId, ref innerSquircleData);

            UIPrimitiveSquircleData outerSquircleData;
            outerSquircleData.Color = outerBorderColor;
            outerSquircleData.CornerRadiuses = new Vector4(outerBorderCornerRadius, outerBorderCornerRadius, outerBorderCornerRadius, outerBorderCornerRadius);
            outerSquircleData.GradientId = OuterBorderGradient == null ? -1 : OuterBorderGradient.GetAtomId().Index;
            outerSquircleData.MaterialPropertyOverridesId = -1;
            outerSquircleData.Position = this.outerBorderRect;
            outerSquircleData.StrokeWidth = outerBorderThickness;
            outerSquircleData.TransformId = this.widget.UITransform.MatrixAtomId.Index;
            outerSquircleData.TexTransform = AffineTransform2d.Identity;
            outerSquircleData.Texcoords = UITexture.White.Coordinates;

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref outerBorderSquircleAtomId, ref outerSquircleData);
        }

        private void SetupIconRectAtom()
		{
			// How much of the texture is requested depends on global visibility;
			// OnUITransformVisibleGloballyChanged reruns this method so the request follows the
			// widget.
			if (this.widget.UITransform.VisibleGlobally)
				this.iconTexture.RequestAsset();
			else
				this.iconTexture.RequestSize();
			
			StaticString material = this.iconMaterial.Id;
			this.iconResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, UIBlendType.Normal, material);

            UIPrimitiveRectData rectData;
			rectData.Color = this.iconColor;
			rectData.GradientId = -1;
			rectData.MaterialPropertyOverridesId = -1;
			rectData.Position = this.iconRect;
			rectData.StrokeWidth = -1;
			// Uses the icon texture's own coordinates with no slicing margins, whereas the
			// squircle atoms all sample the white texture.
			rectData.Texcoords = this.iconTexture.Coordinates;
			rectData.TexSlicingUvs = RectMargins.None;
            rectData.TexSlicingSize = RectMargins.None;
			rectData.Flags = 0;
			rectData.TransformId = this.widget.UITransform.MatrixAtomId.Index;
			rectData.TexTransform = AffineTransform2d.Identity;

			UIAtomContainer<UIPrimitiveRectData>.SetData(ref this.iconRectAtomId, ref rectData);
        }
		#endregion
	}
}
