/*
 * Exposes a toggle drawn by a SquircleControlRenderer. Its text, icon and icon colour properties
 * read and write straight through to the renderer owned by the base class, and resolution changes
 * are passed on to that same renderer. A static provider registers the renderer's style mutators
 * for this widget type. The toggle keeps no appearance state of its own, so these properties
 * return whatever the renderer currently stores.
 */
using Cyrotor.UI;
using Cyrotor.UI.Styles;
using Cyrotor.Graphics.Text;
using Cyrotor.UI.Styles.Scene;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Toggle behaviour such as state, switching and audio comes from UIToggleWidget through
    /// UIToggleWidgetWithRenderer; this class only adds the renderer-facing surface on top.
    /// </summary>
    [RequireComponent(typeof(UITransform))]
    [ExecuteInEditMode]
    public class SquircleToggle : UIToggleWidgetWithRenderer<SquircleControlRenderer>, IUIResolutionDependent
    {
        #region Properties

        /// <summary>
        /// Forwards to the renderer, so a value set here lasts exactly as long as the serialized
        /// renderer field keeps it.
        /// </summary>
        public string Text
        {
            get => this.WidgetRenderer.Text;
            set => this.WidgetRenderer.Text = value;
        }

        /// <summary>
        /// Icon and IconColor below follow the same pass-through pattern, with no checks or copies
        /// made by the toggle itself.
        /// </summary>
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

        #endregion

        /// <summary>
        /// The four sizes are ignored; the renderer is only told that the resolution changed and
        /// recomputes whatever it needs on its own.
        /// </summary>
        public void OnResolutionChanged(float oldWidth, float oldHeight, float newWidth, float newHeight)
        {
            this.WidgetRenderer.OnResolutionChanged();
        }
        
        #region IScenesStyles implementation

        /// <summary>
        /// Registers 21 mutators, each bound to SquircleToggle as the target type. Most name the
        /// value type they carry, while BorderGradient, ButtonHighlightGradient and FontFamily use
        /// the Add overload that takes only the widget type.
        /// </summary>
        [MutatorsProvider]
        private static void LoadStyles(MutatorsReceiver receiver)
        {
            receiver.Add<SquircleToggle, Color>(SquircleControlRenderer.Mutators<SquircleToggle>.BackgroundColor);
            receiver.Add<SquircleToggle, float>(SquircleControlRenderer.Mutators<SquircleToggle>.BackgroundThickness);
            receiver.Add<SquircleToggle, Color>(SquircleControlRenderer.Mutators<SquircleToggle>.ButtonColor);
            receiver.Add<SquircleToggle, Color>(SquircleControlRenderer.Mutators<SquircleToggle>.BorderColor);
            receiver.Add<SquircleToggle>(SquircleControlRenderer.Mutators<SquircleToggle>.BorderGradient);
            receiver.Add<SquircleToggle, Color>(SquircleControlRenderer.Mutators<SquircleToggle>.ButtonHighlightColor);
            receiver.Add<SquircleToggle>(SquircleControlRenderer.Mutators<SquircleToggle>.ButtonHighlightGradient);
            receiver.Add<SquircleToggle, float>(SquircleControlRenderer.Mutators<SquircleToggle>.BorderThickness);
            receiver.Add<SquircleToggle, UITexture>(SquircleControlRenderer.Mutators<SquircleToggle>.IconTexture);
            receiver.Add<SquircleToggle, Color>(SquircleControlRenderer.Mutators<SquircleToggle>.IconColor);
            receiver.Add<SquircleToggle, float>(SquircleControlRenderer.Mutators<SquircleToggle>.IconWidth);
            receiver.Add<SquircleToggle, float>(SquircleControlRenderer.Mutators<SquircleToggle>.IconHeight);
            receiver.Add<SquircleToggle, HorizontalAlignment>(SquircleControlRenderer.Mutators<SquircleToggle>.IconAlignment);
            receiver.Add<SquircleToggle, Vector2>(SquircleControlRenderer.Mutators<SquircleToggle>.ContentMargin);
            receiver.Add<SquircleToggle>(SquircleControlRenderer.Mutators<SquircleToggle>.FontFamily);
            receiver.Add<SquircleToggle, FontFace>(SquircleControlRenderer.Mutators<SquircleToggle>.FontFace);
            // The generic value type must match the mutator's own type: uint for FontSize, and int
            // for InterLetterAdditionalSpacing two lines below.
            receiver.Add<SquircleToggle, uint>(SquircleControlRenderer.Mutators<SquircleToggle>.FontSize);
            receiver.Add<SquircleToggle, Color>(SquircleControlRenderer.Mutators<SquircleToggle>.TextColor);
            receiver.Add<SquircleToggle, int>(SquircleControlRenderer.Mutators<SquircleToggle>.InterLetterAdditionalSpacing);
            receiver.Add<SquircleToggle, float>(SquircleControlRenderer.Mutators<SquircleToggle>.CornerRadius);
            receiver.Add<SquircleToggle, float>(SquircleControlRenderer.Mutators<SquircleToggle>.ShapeMargin);
        }

        #endregion
    }
}
