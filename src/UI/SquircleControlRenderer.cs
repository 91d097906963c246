/*
 * Draws a button-like control as stacked squircle primitives (background ring, button fill,
 * border, highlight overlay), an optional icon rectangle and a centred text label, all positioned
 * inside the bound widget's local rect. Bind stores the widget, lays out the rects, writes every
 * atom and then builds the ProcessedText from the computed text rect. Property setters store the
 * value and then either rewrite the one atom it feeds, re-run the whole layout, or forward the
 * value to the ProcessedText when one exists. Render only queues the atoms that earlier setup
 * calls filled. The setup methods read widget.UITransform, so they need a bound widget.
 */
using System;
using Cyrotor.Graphics.Rendering;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Space;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Text;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    /// <summary>
    /// Inspector and style data for one squircle button. The nested Mutators class gives the style
    /// system a getter and setter per style identifier on the widget's renderer, so style changes
    /// go through the private property setters below. Its ShapeMargin entry targets Margin.
    /// </summary>
    [Serializable]
    [ExecuteInEditMode]
    public class SquircleControlRenderer : IUIWidgetRenderer
    {
        /// <summary>
        /// <see cref="Mutator{T}"/>.
        /// </summary>
        public static class Mutators<TWidget> where TWidget : UIComponent, IUIWidgetWithRenderer<SquircleControlRenderer>
        {
            /// <see cref="Color"/>
            public readonly static MutatorSet<TWidget, Color> BackgroundColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.BackgroundColor, (t) => t.WidgetRenderer.BackgroundColor, (t, x) => t.WidgetRenderer.BackgroundColor = x);
            /// <see cref="float"/>
            public readonly static MutatorSet<TWidget, float> BackgroundThickness = new MutatorSet<TWidget, float>(StyleItemIdentifiers.BackgroundThickness, (t) => t.WidgetRenderer.BackgroundThickness, (t, x) => t.WidgetRenderer.BackgroundThickness = x);
            /// <see cref="Color"/>
            public readonly static MutatorSet<TWidget, Color> ButtonColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.ButtonColor, (t) => t.WidgetRenderer.ButtonColor, (t, x) => t.WidgetRenderer.ButtonColor = x);
            /// <see cref="Color"/>
            public readonly static MutatorSet<TWidget, Color> BorderColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.BorderColor, (t) => t.WidgetRenderer.BorderColor, (t, x) => t.WidgetRenderer.BorderColor = x);
            /// <see cref="UIGradient"/>
            public readonly static MutatorSet<TWidget, UIGradient> BorderGradient = new MutatorSet<TWidget, UIGradient>(StyleItemIdentifiers.BorderGradient, (t) => t.WidgetRenderer.BorderGradient, (t, x) => t.WidgetRenderer.BorderGradient = x);
            /// <see cref="Color"/>
            public readonly static MutatorSet<TWidget, Color> ButtonHighlightColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.ButtonHighlightColor, (t) => t.WidgetRenderer.ButtonHighlightColor, (t, x) => t.WidgetRenderer.ButtonHighlightColor = x);
            /// <see cref="UIGradient"/>
            public readonly static MutatorSet<TWidget, UIGradient> ButtonHighlightGradient = new MutatorSet<TWidget, UIGradient>(StyleItemIdentifiers.ButtonHighlightGradient, (t) => t.WidgetRenderer.ButtonHighlightGradient, (t, x) => t.WidgetRenderer.ButtonHighlightGradient = x);
            /// <see cref="float"/>
            public readonly static MutatorSet<TWidget, float> BorderThickness = new MutatorSet<TWidget, float>(StyleItemIdentifiers.BorderThickness, (t) => t.WidgetRenderer.BorderThickness, (t, x) => t.WidgetRenderer.BorderThickness = x);
            /// <see cref="UITexture"/>
            public readonly static MutatorSet<TWidget, UITexture> IconTexture = new MutatorSet<TWidget, UITexture>(StyleItemIdentifiers.IconTexture, (t) => t.WidgetRenderer.IconTexture, (t, x) => t.WidgetRenderer.IconTexture = x);
            /// <see cref="Color"/>
            public readonly static MutatorSet<TWidget, Color> IconColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.IconColor, (t) => t.WidgetRenderer.IconColor, (t, x) => t.WidgetRenderer.IconColor = x);
            /// <see cref="float"/>
            public readonly static MutatorSet<TWidget, float> IconWidth = new MutatorSet<TWidget, float>(StyleItemIdentifiers.IconWidth, (t) => t.WidgetRenderer.IconWidth, (t, x) => t.WidgetRenderer.IconWidth = x);
            /// <see cref="float"/>
            public readonly static MutatorSet<TWidget, float> IconHeight = new MutatorSet<TWidget, float>(StyleItemIdentifiers.IconHeight, (t) => t.WidgetRenderer.IconHeight, (t, x) => t.WidgetRenderer.IconHeight = x);
            /// <see cref="HorizontalAlignment"/>
            public readonly static MutatorSet<TWidget, HorizontalAlignment> IconAlignment = new MutatorSet<TWidget, HorizontalAlignment>(StyleItemIdentifiers.IconAlignment, (t) => t.WidgetRenderer.IconAlignment, (t, x) => t.WidgetRenderer.IconAlignment = x);
            /// <see cref="Vector2"/>
            public readonly static MutatorSet<TWidget, Vector2> ContentMargin = new MutatorSet<TWidget, Vector2>(StyleItemIdentifiers.ContentMargin, (t) => t.WidgetRenderer.ContentMargin, (t, x) => t.WidgetRenderer.ContentMargin = x);
            /// <see cref="FontFamily"/>
            public readonly static MutatorSet<TWidget, FontFamily> FontFamily = new MutatorSet<TWidget, FontFamily>(ItemIdentifiers.FontFamily, (t) => t.WidgetRenderer.FontFamily, (t, x) => t.WidgetRenderer.FontFamily = x);
            /// <see cref="FontFace"/>
            public readonly static MutatorSet<TWidget, FontFace> FontFace = new MutatorSet<TWidget, FontFace>(ItemIdentifiers.FontFace, (t) => t.WidgetRenderer.FontFace, (t, x) => t.WidgetRenderer.FontFace = x);
            /// <see cref="uint"/>
            public readonly static MutatorSet<TWidget, uint> FontSize = new MutatorSet<TWidget, uint>(ItemIdentifiers.FontSize, (t) => t.WidgetRenderer.FontSize, (t, x) => t.WidgetRenderer.FontSize = x);
            /// <see cref="Color"/>
            public readonly static MutatorSet<TWidget, Color> TextColor = new MutatorSet<TWidget, Color>(StyleItemIdentifiers.TextColor, (t) => t.WidgetRenderer.TextColor, (t, x) => t.WidgetRenderer.TextColor = x);
            /// <see cref="int"/>
            public readonly static MutatorSet<TWidget, int> InterLetterAdditionalSpacing = new MutatorSet<TWidget, int>(ItemIdentifiers.InterLetterAdditionalSpacing, (t) => t.WidgetRenderer.InterLetterAdditionalSpacing, (t, x) => t.WidgetRenderer.InterLetterAdditionalSpacing = x);
            /// <see cref="float"/>
            public readonly static MutatorSet<TWidget, float> CornerRadius = new MutatorSet<TWidget, float>(StyleItemIdentifiers.CornerRadius, (t) => t.WidgetRenderer.CornerRadius, (t, x) => t.WidgetRenderer.CornerRadius = x);
            /// <see cref="float"/>
            public readonly static MutatorSet<TWidget, float> ShapeMargin = new MutatorSet<TWidget, float>(StyleItemIdentifiers.ShapeMargin, (t) => t.WidgetRenderer.Margin, (t, x) => t.WidgetRenderer.Margin = x);
        }

        #region Background

        [Header("Background")]
        [SerializeField]
        private Color backgroundColor = new Color(0.039215688f, 0.078431375f, 0.11764706f, 0.29803923f);
        /// <summary>
        /// Used both as the background stroke width and as the inset from backgroundRect to
        /// buttonRect.
        /// </summary>
        [SerializeField]
        private float backgroundThickness = 2;

        #endregion
        #region Button

        [Header("Button")]
        [SerializeField]
        private Color buttonColor = new Color(0.18431373f, 0.18431373f, 0.2509804f, 0.8509804f);

        #endregion
        #region Border

        [Header("Border")]
        [SerializeField]
        private Color borderColor = new Color(1, 0.8745098f, 0.58431375f, 1);
        /// <summary>
        /// Affects only the border stroke, not the layout, so its setter rewrites just the border
        /// atom.
        /// </summary>
        [SerializeField]
        private float borderThickness = 1;
        /// <summary>
        /// May hold no gradient; BorderGradient then returns null and the border atom gets
        /// GradientId -1.
        /// </summary>
        [SerializeField]
        private UIGradient.Reference borderGradient;

        #endregion
        #region Button Overlay

        /// <summary>
        /// While alpha is at or below float.Epsilon, Render skips the highlight squircle; the
        /// default Color.clear means no highlight is drawn.
        /// </summary>
        [Header("Button Overlay")]
        [SerializeField]
        private Color buttonHighlightColor = Color.clear;
        [SerializeField]
        private UIGradient.Reference buttonHighlightGradient;

        #endregion
        #region Icon

        [Header("Icon")]
        [SerializeField]
        private UITexture iconTexture = UITexture.None;
        [SerializeField]
        private Color iconColor = Color.white;
        /// <summary>
        /// x is the icon width and y the height, as IconWidth and IconHeight read them.
        /// </summary>
        [SerializeField]
        [UIVector2(nameX: "Width :", nameY: "Height :", maxX: 50.0f, maxY: 50.0f)]
        private Vector2 iconWidthHeight = new Vector2(22, 22);
        /// <summary>
        /// Only its Id is used, resolved to a Material in SetupIconRectAtom.
        /// </summary>
        [SerializeField]
        [UIMaterialId(UIPrimitiveType.Rect)]
        private UIMaterialId iconMaterial;
        /// <summary>
        /// x is the left content margin and y the right one, as LeftContentMargin and
        /// RightContentMargin read them.
        /// </summary>
        [SerializeField]
        [UIVector2(nameX: "Left :", nameY: "Right :", maxX: 50.0f, maxY: 50.0f)]
        private Vector2 contentMargin = new Vector2(6, 6);

        /// <summary>
        /// Cache filled by SetupIconRectAtom and passed to the drawer in Render; Unbind clears it.
        /// </summary>
        [NonSerialized]
        private Material iconResolvedMaterial;

        /// <summary>
        /// Changes neither the rects nor the text area, so only the icon atom is rewritten.
        /// textRect, which depends on AnyImage, keeps the value from the last layout pass.
        /// </summary>
        public UITexture IconTexture
        {
            get => iconTexture;
            set
            {
                iconTexture = value;
                SetupIconRectAtom();
            }
        }

        /// <summary>
        /// Like IconTexture, only the icon atom is rewritten, even though the alpha takes part in
        /// AnyImage.
        /// </summary>
        public Color IconColor
        {
            get => iconColor;
            set
            {
                iconColor = value;
                SetupIconRectAtom();
            }
        }

        /// <summary>
        /// Size moves the icon and can narrow the text area, so the full layout is recomputed.
        /// </summary>
        public Vector2 IconWidthHeight
        {
            get => iconWidthHeight;
            set
            {
                iconWidthHeight = value;
                ComputeRectsAndSetupAllAtoms();
            }
        }

        #endregion
        #region Icon Alignment

        /// <summary>
        /// Only the horizontal position follows this; the icon is always centred vertically in the
        /// button rect.
        /// </summary>
        [SerializeField]
        private HorizontalAlignment iconAlignment;

        #endregion
        #region Text

        [Header("Text")]
        [SerializeField]
        private string text = string.Empty;

        /// <summary>
        /// Before Bind there is no ProcessedText, so the value is only stored and localized later
        /// in CreateNewProcessedText. When bound, the localized string replaces the label's raw
        /// text.
        /// </summary>
        public string Text
        {
            get => text;
            set
            {
                text = value;
                if (processedText != null)
                {
                    processedText.RawText = TextUtils.Localize(text, false);
                }
            }
        }

        #endregion
        #region Font Family

        [SerializeField]
        private FontFamily fontFamily;

        #endregion
        #region Font Face

        [SerializeField]
        private FontFace fontFace;

        #endregion
        #region Font Size

        [SerializeField]
        private uint fontSize = 20;

        #endregion
        #region Text Color

        [SerializeField]
        private Color textColor = Color.white;

        #endregion
        #region Inter Letter Additional Spacing

        [SerializeField]
        private int interLetterAdditionalSpacing;

        #endregion
        #region Text Rendering Mode

        /// <summary>
        /// Read only when a ProcessedText is created; no setter or mutator changes it afterwards.
        /// </summary>
        [SerializeField]
        private FontRenderingMode textRenderingMode;

        #endregion
        #region Other

        /// <summary>
        /// Inset from the widget's local rect on all four sides, also subtracted from cornerRadius
        /// for the background.
        /// </summary>
        [Header("Other")]
        [SerializeField]
        private float margin = 1;
        [SerializeField]
        private float cornerRadius = 2;

        /// <summary>
        /// Null before Bind and after Unbind; setters and OnResolutionChanged check for that,
        /// OnUITransformPositionOrSizeChanged does not.
        /// </summary>
        [NonSerialized]
        private ProcessedText processedText;
        /// <summary>
        /// The four rects and two radii are derived in ComputeRectsAndSetupAllAtoms from the
        /// widget's local rect and are not set anywhere else.
        /// </summary>
        private Rect backgroundRect;
        private Rect buttonRect;
        private Rect iconRect;
        private Rect textRect;
        private float backgroundCornerRadius;
        private float buttonCornerRadius;

        // Private Rendering data.
        private UIAtomId backgroundSquircleAtomId = UIAtomId.Invalid;
        /// <summary>
        /// Each id stays UIAtomId.Invalid until AllocateAtoms.
        /// </summary>
        private UIAtomId buttonSquircleAtomId = UIAtomId.Invalid;
        private UIAtomId buttonHighlightSquircleAtomId = UIAtomId.Invalid;
        private UIAtomId borderSquircleAtomId = UIAtomId.Invalid;
        private UIAtomId iconRectAtomId = UIAtomId.Invalid;

        /// <summary>
        /// Set by Bind and cleared by Unbind; every atom setup reads its UITransform.
        /// </summary>
        private UIWidget widget;

        private Color BackgroundColor
        {
            get => backgroundColor;
            set
            {
                backgroundColor = value;
                SetupBackgroundSquircleAtom();
            }
        }

        /// <summary>
        /// Changing it moves buttonRect and both derived radii, so the whole layout runs again.
        /// </summary>
        private float BackgroundThickness
        {
            get => backgroundThickness;
            set
            {
                backgroundThickness = value;
                ComputeRectsAndSetupAllAtoms();
            }
        }

        private Color ButtonColor
        {
            get => buttonColor;
            set
            {
                buttonColor = value;
                SetupButtonSquircleAtom();
            }
        }

        /// <summary>
        /// Both background and button radii derive from this, so all rects and atoms are
        /// recomputed.
        /// </summary>
        private float CornerRadius
        {
            get => cornerRadius;
            set
            {
                cornerRadius = value;
                ComputeRectsAndSetupAllAtoms();
            }
        }

        private Color BorderColor
        {
            get => borderColor;
            set
            {
                borderColor = value;
                SetupBorderSquircleAtom();
            }
        }

        /// <summary>
        /// The new gradient's buffer is invalidated before it is stored so the border atom written
        /// next references fresh content; null clears the gradient.
        /// </summary>
        private UIGradient BorderGradient
        {
            get => borderGradient.GetValue();
            set
            {
                if (value != null)
                {
                    value.InvalidateBufferContent();
                }
                borderGradient.SetValue(value);
                SetupBorderSquircleAtom();
            }
        }

        /// <summary>
        /// Only the border's stroke width changes; rects stay as they are.
        /// </summary>
        private float BorderThickness
        {
            get => borderThickness;
            set
            {
                borderThickness = value;
                SetupBorderSquircleAtom();
            }
        }

        private Color ButtonHighlightColor
        {
            get => buttonHighlightColor;
            set
            {
                buttonHighlightColor = value;
                SetupButtonHighlightSquircleAtom();
            }
        }

        /// <summary>
        /// Same pattern as BorderGradient, applied to the highlight overlay atom.
        /// </summary>
        private UIGradient ButtonHighlightGradient
        {
            get => buttonHighlightGradient.GetValue();
            set
            {
                if (value != null)
                {
                    value.InvalidateBufferContent();
                }
                buttonHighlightGradient.SetValue(value);
                SetupButtonHighlightSquircleAtom();
            }
        }

        private float IconWidth
        {
            get => iconWidthHeight.x;
            set
            {
                iconWidthHeight.x = value;
                ComputeRectsAndSetupAllAtoms();
            }
        }

        private float IconHeight
        {
            get => iconWidthHeight.y;
            set
            {
                iconWidthHeight.y = value;
                ComputeRectsAndSetupAllAtoms();
            }
        }

        private HorizontalAlignment IconAlignment
        {
            get => iconAlignment;
            set
            {
                iconAlignment = value;
                ComputeRectsAndSetupAllAtoms();
            }
        }

        private Vector2 ContentMargin
        {
            get => contentMargin;
            set
            {
                contentMargin = value;
                ComputeRectsAndSetupAllAtoms();
            }
        }

        /// <summary>
        /// Used for Left alignment and for the centre computation.
        /// </summary>
        private float LeftContentMargin
        {
            get => contentMargin.x;
            set
            {
                contentMargin.x = value;
                ComputeRectsAndSetupAllAtoms();
            }
        }

        /// <summary>
        /// Used for Right alignment and for the centre computation.
        /// </summary>
        private float RightContentMargin
        {
            get => contentMargin.y;
            set
            {
                contentMargin.y = value;
                ComputeRectsAndSetupAllAtoms();
            }
        }

        /// <summary>
        /// The font setters below store the field for the next ProcessedText and, when one exists,
        /// forward the value to it without rebuilding it.
        /// </summary>
        private FontFamily FontFamily
        {
            get => fontFamily;
            set
            {
                fontFamily = value;
                if (processedText != null)
                {
                    processedText.FontFamily = value;
                }
            }
        }

        private FontFace FontFace
        {
            get => fontFace;
            set
            {
                fontFace = value;
                if (processedText != null)
                {
                    processedText.DefaultFontFace = value;
                }
            }
        }

        private uint FontSize
        {
            get => fontSize;
            set
            {
                fontSize = value;
                if (processedText != null)
                {
                    processedText.UnscaledFontSize = value;
                }
            }
        }

        private Color TextColor
        {
            get => textColor;
            set
            {
                textColor = value;
                if (processedText != null)
                {
                    processedText.DefaultColor = value;
                }
            }
        }

        private int InterLetterAdditionalSpacing
        {
            get => interLetterAdditionalSpacing;
            set
            {
                interLetterAdditionalSpacing = value;
                if (processedText != null)
                {
                    processedText.InterLetterAdditionalSpacing = value;
                }
            }
        }

        /// <summary>
        /// Target of the ShapeMargin mutator; any change re-runs the layout because margin insets
        /// every rect.
        /// </summary>
        private float Margin
        {
            get => margin;
            set
            {
                margin = value;
                ComputeRectsAndSetupAllAtoms();
            }
        }
        #endregion

        /// <summary>
        /// Null-conditional so calls made before Bind or after Unbind do nothing.
        /// </summary>
        public void OnResolutionChanged()
        {
            processedText?.OnPositioningContextChanged();
        }

        public void Bind(UIWidget target)
        {
            widget = target;
            // The main fullscreen view is loaded before CreateNewProcessedText passes it to the
            // new ProcessedText.
            UIHierarchyManager.Instance.MainFullscreenView.LoadIfNecessary();

            // Must run before the ProcessedText is created, since its constructor takes textRect.
            ComputeRectsAndSetupAllAtoms();

            processedText = CreateNewProcessedText();
        }

        /// <summary>
        /// Only references are dropped; atoms stay allocated until DeallocateAtoms is called.
        /// </summary>
        public void Unbind()
        {
            processedText = null;
            iconResolvedMaterial = null;
            widget = null;
        }

        /// <summary>
        /// Four squircle atoms and one rect atom, matching the five setup methods.
        /// </summary>
        public void AllocateAtoms()
        {
            backgroundSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            buttonSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            borderSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            buttonHighlightSquircleAtomId = UIAtomContainer<UIPrimitiveSquircleData>.Allocate();
            iconRectAtomId = UIAtomContainer<UIPrimitiveRectData>.Allocate();
        }

        public void DeallocateAtoms()
        {
            // Each id is passed by ref, so the container can update the stored id.
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref backgroundSquircleAtomId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref buttonSquircleAtomId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref borderSquircleAtomId);
            UIAtomContainer<UIPrimitiveSquircleData>.Deallocate(ref buttonHighlightSquircleAtomId);
            UIAtomContainer<UIPrimitiveRectData>.Deallocate(ref iconRectAtomId);
        }

        /// <summary>
        /// Inspector edits write serialized fields directly, bypassing the property setters, so
        /// both gradients and the whole layout are refreshed here.
        /// </summary>
        public void OnValidate()
        {
            // Ensure the buffer is updated in edition.
            if (BorderGradient != null)
            {
                BorderGradient.InvalidateBufferContent();
            }
            if (ButtonHighlightGradient != null)
            {
                ButtonHighlightGradient.InvalidateBufferContent();
            }

            // Setup Atoms if needed.
            if (widget != null && widget.Loaded && processedText != null)
            {
                // Guarded so it runs only after Bind on a loaded widget, because the layout and
                // ProcessedText read widget.UITransform.
                ComputeRectsAndSetupAllAtoms();
                // A new ProcessedText picks up every text field at once, including ones without
                // forwarding setters such as textRenderingMode.
                processedText = CreateNewProcessedText();
            }
        }

        /// <summary>
        /// Both flags are ignored; any change recomputes every rect and atom.
        /// </summary>
        public void OnUITransformPositionOrSizeChanged(bool positionChanged, bool sizeChanged)
        {
            ComputeRectsAndSetupAllAtoms();

            // processedText is dereferenced without a check, so this relies on Bind having run.
            processedText.UpdateLocalToGlobalMatrix(widget.UITransform.LocalToGlobalMatrix);
            // Other setters that re-run the layout do not push textRect to the label; this is
            // where it reaches the existing ProcessedText.
            processedText.UnscaledLocalRect = textRect;
        }

        public void OnUITransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
        {
            // Visibility decides whether the icon texture asset or only its size is requested.
            SetupIconRectAtom();
        }

        /// <summary>
        /// Draw order sets layering: background, button fill, border, icon, label, then the
        /// highlight on top of everything.
        /// </summary>
        public void Render(UIPrimitiveDrawer drawer)
        {
            drawer.Squircle(ref backgroundSquircleAtomId);
            drawer.Squircle(ref buttonSquircleAtomId);
            drawer.Squircle(ref borderSquircleAtomId);

            // Skipped when the icon would be invisible, although its atom is still kept up to
            // date.
            if (AnyImage)
            {
                drawer.Rect(ref iconRectAtomId, IconTexture, iconResolvedMaterial);
            }

            if (AnyText)
            {
                // Label text comes from processedText, not from StaticString.Empty.
                drawer.Label(StaticString.Empty, processedText);
            }

            if (buttonHighlightColor.a > float.Epsilon)
            {
                drawer.Squircle(ref buttonHighlightSquircleAtomId);
            }
        }

        /// <summary>
        /// True only when width, height and icon alpha each exceed float.Epsilon and the texture is
        /// defined; e.g. a 22 by 0 icon counts as no image.
        /// </summary>
        private bool AnyImage => iconWidthHeight.x > float.Epsilon && iconWidthHeight.y > float.Epsilon && iconColor.a > float.Epsilon && iconTexture.IsDefined;
        /// <summary>
        /// Tests the raw text, not its localized form, and a font size of 0 counts as no text.
        /// </summary>
        private bool AnyText => !string.IsNullOrEmpty(text) && fontSize != 0;

        private ProcessedText CreateNewProcessedText()
        {
            // Alignment is fixed to centre and middle; the text is localized with
            // TextUtils.Localize(text, false) on each creation.
            return new ProcessedText(UIHierarchyManager.Instance.MainFullscreenView,
                                                                 widget.UITransform.LocalToGlobalMatrix,
                                                                 textRect,
                                                                 TextUtils.Localize(text, false),
                                                                 fontFamily,
                                                                 fontFace,
                                                                 fontSize,
                                                                 textColor,
                                                                 textRenderingMode,
                                                                 new Alignment(horizontal: HorizontalAlignment.Center, vertical: VerticalAlignment.Middle),
                                                                 interLetterAdditionalSpacing: interLetterAdditionalSpacing);
        }

        private void ComputeRectsAndSetupAllAtoms()
        {
            // Background & Button Rects.
            Rect local = widget.UITransform.LocalRect;

            // Example with LocalRect 0..100 by 0..40, margin 1, cornerRadius 8 and
            // backgroundThickness 2: backgroundRect is 1..99 by 1..39 with radius 7.
            backgroundRect = local;
            backgroundRect.xMin += margin;
            backgroundRect.xMax -= margin;
            backgroundRect.yMin += margin;
            backgroundRect.yMax -= margin;
            backgroundCornerRadius = cornerRadius - margin;

            // Continuing the example: buttonRect is 3..97 by 3..37 with radius 5; border and
            // highlight share this rect and radius.
            buttonRect = backgroundRect;
            buttonRect.xMin += backgroundThickness;
            buttonRect.xMax -= backgroundThickness;
            buttonRect.yMin += backgroundThickness;
            buttonRect.yMax -= backgroundThickness;
            buttonCornerRadius = backgroundCornerRadius - backgroundThickness;

            // Icon & Text Rects.
            iconRect = buttonRect;
            // Icon and text start as the full button rect; the alignment switch then trims them.
            textRect = buttonRect;

            // Horizontal (X) placement regarding alignment.
            switch (iconAlignment)
            {
                case HorizontalAlignment.Left:
                    {
                        // With contentMargin (6, 6) and a 22 wide icon: iconRect.xMin = 3 + 6 = 9,
                        // xMax = 31.
                        iconRect.xMin = buttonRect.xMin + contentMargin.x;
                        iconRect.xMax = iconRect.xMin + iconWidthHeight.x;

                        if (AnyImage)
                        {
                            // The distance from the text's left edge to the icon's right edge: |3
                            // − 31| = 28, so textRect.xMin becomes 31 and text starts at the
                            // icon's right edge.
                            textRect.xMin += Mathf.Abs(textRect.xMin - iconRect.xMax);
                        }
                        break;
                    }
                case HorizontalAlignment.Center:
                    {
                        // Centre of the area between both content margins minus half the icon: (3
                        // + 6 + 97 − 6) / 2 − 11 = 39, so iconRect spans 39..61; the text rect is
                        // not narrowed.
                        iconRect.xMin = ((buttonRect.xMin + contentMargin.x + buttonRect.xMax - contentMargin.y) / 2.0f) - (iconWidthHeight.x / 2.0f);
                        iconRect.xMax = iconRect.xMin + iconWidthHeight.x;
                        break;
                    }
                case HorizontalAlignment.Right:
                    {
                        // iconRect.xMax = 97 − 6 = 91 and xMin = 91 − 22 = 69.
                        iconRect.xMax = buttonRect.xMax - contentMargin.y;
                        iconRect.xMin = iconRect.xMax - iconWidthHeight.x;

                        if (AnyImage)
                        {
                            // Narrows the text by the icon width only: 97 − 22 = 75, without also
                            // subtracting the right content margin.
                            textRect.xMax -= Mathf.Abs(iconRect.xMax - iconRect.xMin);
                        }
                        break;
                    }
            }
            // Vertical (Y) placement.
            iconRect.yMin = ((buttonRect.yMin + buttonRect.yMax) / 2.0f) - (iconWidthHeight.y / 2.0f);
            // Vertical centring in the button rect: (3 + 37) / 2 − 11 = 9, so iconRect spans
            // 9..31.
            iconRect.yMax = iconRect.yMin + iconWidthHeight.y;

            // Rects must be final before this, because every setup method copies them into atom
            // data.
            SetupAllAtoms();
        }

        private void SetupAllAtoms()
        {
            // Each call overwrites its whole atom with data built from the current fields.
            SetupBackgroundSquircleAtom();
            SetupButtonSquircleAtom();
            SetupButtonHighlightSquircleAtom();
            SetupBorderSquircleAtom();
            SetupIconRectAtom();
        }

        private void SetupBackgroundSquircleAtom()
        {
            // backgroundThickness is the stroke width here, which matches the inset to buttonRect;
            // no gradient, so GradientId is -1.
            UIPrimitiveSquircleData data = new UIPrimitiveSquircleData()
            {
                Color = backgroundColor,
                CornerRadiuses = new Vector4(backgroundCornerRadius, backgroundCornerRadius, backgroundCornerRadius, backgroundCornerRadius),
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = backgroundRect,
                StrokeWidth = backgroundThickness,
                TransformId = widget.UITransform.MatrixAtomId.Index,
                TexTransform = AffineTransform2d.Identity,
                Texcoords = UITexture.White.Coordinates
            };

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref backgroundSquircleAtomId, ref data);
        }

        private void SetupButtonSquircleAtom()
        {
            // Stroke width -1, unlike the background and border atoms, which pass a thickness.
            UIPrimitiveSquircleData data = new UIPrimitiveSquircleData()
            {
                Color = buttonColor,
                CornerRadiuses = new Vector4(buttonCornerRadius, buttonCornerRadius, buttonCornerRadius, buttonCornerRadius),
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = buttonRect,
                StrokeWidth = -1.0f,
                TransformId = widget.UITransform.MatrixAtomId.Index,
                TexTransform = AffineTransform2d.Identity,
                Texcoords = UITexture.White.Coordinates
            };

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref buttonSquircleAtomId, ref data);
        }

        private void SetupButtonHighlightSquircleAtom()
        {
            // Same rect and radius as the button fill; uses the gradient's atom index when a
            // gradient is set, else -1.
            UIPrimitiveSquircleData data = new UIPrimitiveSquircleData()
            {
                Color = buttonHighlightColor,
                CornerRadiuses = new Vector4(buttonCornerRadius, buttonCornerRadius, buttonCornerRadius, buttonCornerRadius),
                GradientId = ButtonHighlightGradient != null ? ButtonHighlightGradient.GetAtomId().Index : -1,
                MaterialPropertyOverridesId = -1,
                Position = buttonRect,
                StrokeWidth = -1.0f,
                TransformId = widget.UITransform.MatrixAtomId.Index,
                TexTransform = AffineTransform2d.Identity,
                Texcoords = UITexture.White.Coordinates
            };

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref buttonHighlightSquircleAtomId, ref data);
        }

        private void SetupBorderSquircleAtom()
        {
            // Placed on buttonRect rather than backgroundRect, so the border follows the button's
            // outline, with a stroke of borderThickness.
            UIPrimitiveSquircleData data = new UIPrimitiveSquircleData()
            {
                Color = borderColor,
                CornerRadiuses = new Vector4(buttonCornerRadius, buttonCornerRadius, buttonCornerRadius, buttonCornerRadius),
                GradientId = BorderGradient != null ? BorderGradient.GetAtomId().Index : -1,
                MaterialPropertyOverridesId = -1,
                Position = buttonRect,
                StrokeWidth = borderThickness,
                TransformId = widget.UITransform.MatrixAtomId.Index,
                TexTransform = AffineTransform2d.Identity,
                Texcoords = UITexture.White.Coordinates
            };

            UIAtomContainer<UIPrimitiveSquircleData>.SetData(ref borderSquircleAtomId, ref data);
        }

        private void SetupIconRectAtom()
        {
            // Visible widgets request the full texture asset; hidden ones only its size, which
            // still feeds the icon coordinates written below.
            if (widget.UITransform.VisibleGlobally)
            {
                iconTexture.RequestAsset();
            }
            else
            {
                iconTexture.RequestSize();
            }

            // Cache the resolved material.
            StaticString ourMaterialId = iconMaterial.Id;
            // Resolved on every call and cached for Render, using the Rect primitive type and
            // alpha blending.
            iconResolvedMaterial = UIMaterialCollection.ResolveMaterial(UIPrimitiveType.Rect, UIBlendType.Alpha, ourMaterialId);

            // Written even when AnyImage is false; Render decides whether to draw it.
            UIPrimitiveRectData data = new UIPrimitiveRectData()
            {
                Color = iconColor,
                GradientId = -1,
                MaterialPropertyOverridesId = -1,
                Position = iconRect,
                StrokeWidth = -1.0f,
                Texcoords = iconTexture.Coordinates,
                TexSlicingSize = RectMargins.None,
                TexSlicingUvs = RectMargins.None,
                Flags = 0,
                TransformId = widget.UITransform.MatrixAtomId.Index,
                TexTransform = AffineTransform2d.Identity
            };

            UIAtomContainer<UIPrimitiveRectData>.SetData(ref iconRectAtomId, ref data);
        }
    }
}
