/*
 * Exposes a toggle drawn by a SquircleControlWithAdditionalBorderRenderer, whose style set has
 * separate outer and inner border colour, gradient and thickness. The text, icon, icon colour,
 * button gradient and inner border properties forward straight to the renderer owned by
 * UIToggleWidgetWithRenderer, so that renderer is the only place these values live. Resolution
 * changes are handed on without their sizes. A static provider registers the renderer's style
 * mutators for this widget type.
 */
using Cyrotor.UI;
using Cyrotor.UI.Styles;
using Cyrotor.Graphics.Text;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Behaves like SquircleToggle as a toggle; it differs only in its renderer type and in the
    /// extra gradient and inner border properties it exposes.
    /// </summary>
    [RequireComponent(typeof(UITransform))]
    [ExecuteInEditMode]
    public class SquircleToggleWithAdditionalBorder : UIToggleWidgetWithRenderer<SquircleControlWithAdditionalBorderRenderer>, IUIResolutionDependent
    {
        #region Properties

        /// <summary>
        /// Like every property in this region, the getter and setter touch only the renderer, so
        /// the widget itself holds no copy of the value.
        /// </summary>
        public string Text
        {
            get => this.WidgetRenderer.Text;
            set => this.WidgetRenderer.Text = value;
        }

        public UITexture Icon
        {
            get => this.WidgetRenderer.IconTexture;
            set => this.WidgetRenderer.IconTexture = value;
        }

        public Color IconColor
        {
            get => this.WidgetRenderer.IconColor;
            set => this.WidgetRenderer.IconColor = value;
        }

        /// <summary>
        /// ButtonGradient is both a property here and a registered style mutator, so code and
        /// styles both write the same renderer value.
        /// </summary>
        public UIGradient ButtonGradient
        {
            get => this.WidgetRenderer.ButtonGradient;
            set => this.WidgetRenderer.ButtonGradient = value;
        }

        /// <summary>
        /// Only the inner border has accessors on this class; outer border colour, gradient and
        /// thickness are reached only through the mutators below or through WidgetRenderer
        /// directly.
        /// </summary>
        public Color InnerBorderColor
        {
            get => this.WidgetRenderer.InnerBorderColor;
            set => this.WidgetRenderer.InnerBorderColor = value;
        }

        public UIGradient InnerBorderGradient
        {
            get => this.WidgetRenderer.InnerBorderGradient;
            set => this.WidgetRenderer.InnerBorderGradient = value;
        }

        #endregion

        /// <summary>
        /// As in SquircleToggle, the old and new sizes are dropped and the renderer is simply told
        /// that the resolution changed.
        /// </summary>
        public void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
        {
            this.WidgetRenderer.OnResolutionChanged();
        }

        #region IScenesStyles implementation

        /// <summary>
        /// Registers 25 mutators. Compared with SquircleToggle, the single border colour, gradient
        /// and thickness are replaced by outer and inner versions of each, and ButtonGradient is
        /// added.
        /// </summary>
        [MutatorsProvider]
        private static void LoadStyles(MutatorsReceiver receiver)
        {
            receiver.Add<SquircleToggleWithAdditionalBorder, Color>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.BackgroundColor);
            receiver.Add<SquircleToggleWithAdditionalBorder, float>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.BackgroundThickness);
            receiver.Add<SquircleToggleWithAdditionalBorder, Color>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.ButtonColor);
            // Gradient entries such as this one, OuterBorderGradient, InnerBorderGradient,
            // ButtonHighlightGradient and FontFamily use the Add overload that has no value type.
            receiver.Add<SquircleToggleWithAdditionalBorder>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.ButtonGradient);
            receiver.Add<SquircleToggleWithAdditionalBorder, Color>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.OuterBorderColor);
            receiver.Add<SquircleToggleWithAdditionalBorder>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.OuterBorderGradient);
            receiver.Add<SquircleToggleWithAdditionalBorder, float>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.OuterBorderThickness);
            receiver.Add<SquircleToggleWithAdditionalBorder, Color>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.InnerBorderColor);
            receiver.Add<SquircleToggleWithAdditionalBorder>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.InnerBorderGradient);
            receiver.Add<SquircleToggleWithAdditionalBorder, float>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.InnerBorderThickness);
            // From the highlight entries down to ShapeMargin, the list matches SquircleToggle's
            // one for one, apart from the widget type argument.
            receiver.Add<SquircleToggleWithAdditionalBorder, Color>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.ButtonHighlightColor);
            receiver.Add<SquircleToggleWithAdditionalBorder>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.ButtonHighlightGradient);
            receiver.Add<SquircleToggleWithAdditionalBorder, UITexture>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.IconTexture);
            receiver.Add<SquircleToggleWithAdditionalBorder, Color>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.IconColor);
            receiver.Add<SquircleToggleWithAdditionalBorder, float>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.IconWidth);
            receiver.Add<SquircleToggleWithAdditionalBorder, float>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.IconHeight);
            receiver.Add<SquircleToggleWithAdditionalBorder, HorizontalAlignment>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.IconAlignment);
            receiver.Add<SquircleToggleWithAdditionalBorder, Vector2>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.ContentMargin);
            receiver.Add<SquircleToggleWithAdditionalBorder>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.FontFamily);
            receiver.Add<SquircleToggleWithAdditionalBorder, FontFace>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.FontFace);
            receiver.Add<SquircleToggleWithAdditionalBorder, uint>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.FontSize);
            receiver.Add<SquircleToggleWithAdditionalBorder, Color>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.TextColor);
            receiver.Add<SquircleToggleWithAdditionalBorder, int>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.InterLetterAdditionalSpacing);
            receiver.Add<SquircleToggleWithAdditionalBorder, float>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.CornerRadius);
            receiver.Add<SquircleToggleWithAdditionalBorder, float>(SquircleControlWithAdditionalBorderRenderer.Mutators<SquircleToggleWithAdditionalBorder>.ShapeMargin);
        }

        #endregion
    }
}
