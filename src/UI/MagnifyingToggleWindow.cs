/*
 * Drives a toggle that zooms the virtual screen in and out, and draws in the toggle a small frame
 * of the region currently visible. Three animators carry the magnifying factor, the toggle's width
 * and its corner radius toward their targets over animationsDuration. The toggle's Switch event
 * and the controller's disable event set those targets. Each frame the window ticks the animators
 * and copies the visible rect into visibleRectMimic. It also scales the toggle by the magnifying
 * factor and redraws the inner frame. Load subscribes to both events and fetches the input
 * service, and Unload reverses this.
 */
using Cyrotor.Framework.Input;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Cameras;
using Cyrotor.Mercury.UI.Magnification;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Windows;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class MagnifyingToggleWindow : UIWindow
    {
        /// <summary>
        /// Corner radius of the toggle at normal size, animated down to the zoomed radius when
        /// magnification is switched on.
        /// </summary>
        private const float NormalCornerRadius = 40;
        private const float ZoomedCornerRadius = 4;
        /// <summary>
        /// Inset on each side of the toggle inside which the inner frame is drawn.
        /// </summary>
        private const float InnerFramePadding = 4f;

        [SerializeField, Tooltip("This window is for Stadia only, unless this is checked")]
        private bool forceAlwaysVisible = false;

        [SerializeField, Tooltip("This rect will match the visible rect when zoomed, to simplify the toggle placement.")]
        private UITransform visibleRectMimic = null;

        [SerializeField]
        private UIToggle magnifyingToggle = null;

        [SerializeField]
        private SquircleBackgroundWidget magnifyingToggleSquircleBackground = null;

        [SerializeField, Tooltip("This rect shows the visible zone to the player.")]
        private UITransform innerFrame = null;

        [SerializeField]
        private float zoomedMagnifyingFactor = 0.5f;

        [SerializeField]
        private FuzzyFloatAnimator magnificationAnimator = new FuzzyFloatAnimator();

        [SerializeField]
        private FuzzyFloatAnimator toggleWideningAnimator = new FuzzyFloatAnimator();

        [SerializeField]
        private FuzzyFloatAnimator toggleRounderingAnimator = new FuzzyFloatAnimator();

        [SerializeField]
        private float animationsDuration;

        [System.NonSerialized]
        private Vector2 toggleOriginalWidthHeight = new Vector2(81f, 81f);

        private IDetectInputTypeService detectInputService;

        public bool ForceAlwaysVisible => forceAlwaysVisible;
        /// <summary>
        /// False before Load and after Unload, when the service is null. Otherwise it is true only
        /// while Gamepad0 is available.
        /// </summary>
        public bool ShouldShowToggle => detectInputService != null && detectInputService.IsDeviceAvailable(InputDeviceID.Gamepad0);

        protected override void Load()
        {
            // Child widgets are loaded before base.Load and before their values are read or
            // written below.
            magnifyingToggleSquircleBackground.LoadIfNecessary();
            magnifyingToggle.LoadIfNecessary();
            base.Load();
            // Sets the radius before the animator is given its getter, which reads this radius.
            magnifyingToggleSquircleBackground.CornerRadius = NormalCornerRadius;
            magnificationAnimator.Load(() => VirtualScreen.MagnifyingFactor, UpdateMagnifyingFactor);
            toggleWideningAnimator.Load(() => magnifyingToggle.UITransform.Width, UpdateToggleWidth);
            toggleRounderingAnimator.Load(() => magnifyingToggleSquircleBackground.CornerRadius, UpdateToggleCornerRadius);
            magnifyingToggle.Switch += MagnifyingToggle_Switch;
            VirtualScreenController.Instance.OnDisableMagnification += MagnifyingToggle_Disable;
            detectInputService = Cyrotor.Framework.Services.GetService<IDetectInputTypeService>();
        }

        protected override void Unload()
        {
            detectInputService = null;
            magnifyingToggle.Switch -= MagnifyingToggle_Switch;
            VirtualScreenController.Instance.OnDisableMagnification -= MagnifyingToggle_Disable;
            magnificationAnimator.Unload();
            toggleWideningAnimator.Unload();
            toggleRounderingAnimator.Unload();
            StopAllCoroutines();
            base.Unload();
        }

        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();
            magnificationAnimator.SpecificUpdate();
            // Computed after the magnification animator ticks, so the mimic follows this frame's
            // viewport values.
            visibleRectMimic.Rect = ComputeVisibleRect();
            toggleWideningAnimator.SpecificUpdate();
            toggleRounderingAnimator.SpecificUpdate();

            // The toggle is scaled by the same factor as the virtual screen, so at a factor of 0.5
            // it is drawn at half scale.
            magnifyingToggle.UITransform.Scale = new Vector3(VirtualScreen.MagnifyingFactor, VirtualScreen.MagnifyingFactor, 1);

            RefreshInnerFrame();
        }

        
        /// <summary>
        /// Maps the viewport translation and magnifying factor, both fractions of the screen, onto
        /// the standardized full-screen rect. Example: 1920×1080, translation (0.25,0.25) and
        /// factor 0.5 give (480,270,960,540).
        /// </summary>
        private Rect ComputeVisibleRect()
        {
            Rect imageRect = UIHierarchyManager.Instance.MainFullscreenView.StandardizedRect;
            return new Rect(
                imageRect.width * VirtualScreen.ViewportTranslation.x,
                imageRect.height * VirtualScreen.ViewportTranslation.y,
                imageRect.width * VirtualScreen.MagnifyingFactor,
                imageRect.height * VirtualScreen.MagnifyingFactor);
        }

        private void UpdateMagnifyingFactor(float value)
        {
        }

        private void UpdateToggleWidth(float value)
        {
            magnifyingToggle.UITransform.Width = value;
        }

        private void UpdateToggleCornerRadius(float value)
        {
            magnifyingToggleSquircleBackground.CornerRadius = value;
        }

        /// <summary>
        /// Uses the same mapping as ComputeVisibleRect but inside the toggle's rect shrunk by the
        /// padding, then offset by that padding. Example: a 100×60 toggle becomes 92×52, and with
        /// translation (0.25,0) and factor 0.5 the frame is (27,4,46,26).
        /// </summary>
        private void RefreshInnerFrame()
        {
            Rect imageRect = magnifyingToggle.UITransform.Rect;
            imageRect.width -= InnerFramePadding * 2;
            imageRect.height -= InnerFramePadding * 2;
            innerFrame.Rect = new Rect(
                imageRect.width * VirtualScreen.ViewportTranslation.x + InnerFramePadding,
                imageRect.height * VirtualScreen.ViewportTranslation.y + InnerFramePadding,
                imageRect.width * VirtualScreen.MagnifyingFactor,
                imageRect.height * VirtualScreen.MagnifyingFactor);
        }

        private void MagnifyingToggle_Switch(IUIToggle magnifyingToggle, bool state)
        {
            if (state)
            {
                magnificationAnimator.AnimateTo(zoomedMagnifyingFactor, animationsDuration);

                Rect imageRect = UIHierarchyManager.Instance.MainFullscreenView.StandardizedRect;
                float mainScreenWidthHeightRatio = imageRect.width / imageRect.height;
                // Widens the toggle to its original height times the screen's aspect ratio, so a
                // 90-high toggle on 1920×1080 animates to 160 wide.
                toggleWideningAnimator.AnimateTo(toggleOriginalWidthHeight.y * mainScreenWidthHeightRatio, animationsDuration);
                toggleRounderingAnimator.AnimateTo(ZoomedCornerRadius, animationsDuration);
            }
            else
            {
                magnificationAnimator.AnimateTo(1f, animationsDuration);
                toggleWideningAnimator.AnimateTo(toggleOriginalWidthHeight.x, animationsDuration);
                toggleRounderingAnimator.AnimateTo(NormalCornerRadius, animationsDuration);
            }
            // Runs after the animation targets are set, for both on and off.
            VirtualScreenController.Instance.ToggleMagnification(state);
        }

        /// <summary>
        /// Runs when the controller turns magnification off. It animates back to normal size and
        /// unchecks the toggle to match.
        /// </summary>
        private void MagnifyingToggle_Disable()
        {
            magnificationAnimator.AnimateTo(1f, animationsDuration);
            toggleWideningAnimator.AnimateTo(toggleOriginalWidthHeight.x, animationsDuration);
            toggleRounderingAnimator.AnimateTo(NormalCornerRadius, animationsDuration);
            magnifyingToggle.State = false;
        }
    }
}
