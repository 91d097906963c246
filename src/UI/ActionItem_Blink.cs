/*
 * An action appendix that shows or hides an ornament. When autoSizeToParentBlink is set, it also
 * keeps its blink animation's width and height ranges in step with the parent's size. On Load it
 * looks up the width and height animation items, sets each range from the parent's current size,
 * and subscribes to the parent's PositionOrSizeChange so the ranges are recomputed on resize.
 * Unload removes that subscription under the same flag.
 */
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class ActionItem_Blink : UIComponent, IActionAppendix
    {
        [SerializeField]
        private UIShowable ornement;
        [SerializeField]
        private UIAnimatorComponent blinkAnimatorComponent;
        [SerializeField]
        private bool autoSizeToParentBlink;
        [SerializeField]
        private float blinkMinMaxSizeDifference = 16;

        [System.NonSerialized]
        private IUIAnimationItem<float> animationWidthItem;
        [System.NonSerialized]
        private IUIAnimationItem<float> animationHeightItem;

        public void Refresh(bool isActive, bool instant = false)
        {
            // Forwards to the ornament's UpdateVisibility; instant is passed through unchanged.
            this.ornement.UpdateVisibility(isActive, instant);
        }

        protected override void Load()
        {
            // The animator is loaded before base.Load and before FindItem is called on it below.
            this.blinkAnimatorComponent?.LoadIfNecessary();
            base.Load();
            // With no animator, or with auto-sizing off, no ranges are set and no handler is
            // subscribed.
            if (this.blinkAnimatorComponent == null)
                return;
            
            if (!autoSizeToParentBlink)
                return;

            this.animationWidthItem = this.blinkAnimatorComponent.FindItem<float>(ItemIdentifiers.Width);
            this.animationHeightItem = this.blinkAnimatorComponent.FindItem<float>(ItemIdentifiers.Height);
            this.SetAnimationWidthAndHeight();
            this.UITransform.Parent.PositionOrSizeChange += this.Parent_PositionOrSizeChange;
        }

        protected override void Unload()
        {
            // Unsubscribes only under the same flag used to subscribe, and only while a parent
            // exists.
            if (this.autoSizeToParentBlink && (this.UITransform.Parent != null))
                this.UITransform.Parent.PositionOrSizeChange -= this.Parent_PositionOrSizeChange;
            
            base.Unload();
        }

        private void SetAnimationWidthAndHeight()
        {
            if (this.animationWidthItem != null)
            {
                this.animationWidthItem.Min = this.UITransform.Parent.Width;
                // Example: with a parent width of 100 and the default difference of 16, the width
                // animates between 100 and 116.
                this.animationWidthItem.Max = this.UITransform.Parent.Width + this.blinkMinMaxSizeDifference;
            }
            if (this.animationHeightItem != null)
            {
                this.animationHeightItem.Min = this.UITransform.Parent.Height;
                this.animationHeightItem.Max = this.UITransform.Parent.Height + this.blinkMinMaxSizeDifference;
            }
        }

        private void Parent_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            // Position-only changes leave the ranges as they are.
            if (sizeChanged)
                this.SetAnimationWidthAndHeight();
        }

        void IActionAppendix.LoadIfNecessary()
        {
            base.LoadIfNecessary();
        }
    }
}
