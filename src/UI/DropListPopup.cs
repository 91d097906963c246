/*
 * Sizes a drop-list popup's open animation to fit its content. On show, the popup lays out its
 * one-dimensional table and writes that table's width or height, matching its orientation, as the
 * max of the width or height animation item, with zero as the min. Without a table, it uses the
 * scroll view's viewport size along the scrolling axis. The table and scroll view are looked up on
 * load and cleared on unload, so sizing only works between those two calls.
 */
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
    public class DropListPopup : UIPanel
    {
        private UITable1D table;
        private UIScrollView scrollView;

        /// <summary>
        /// When both a table and a scroll view exist, the table is used. If neither exists, or no
        /// orientation or scroll axis matches, the animation bounds stay unchanged.
        /// </summary>
        public void SetAnimationValue()
        {
            if (table != null)
            {
                // Children are arranged first so that the table's size reflects its current items
                // before it is read.
                table.ArrangeChildren();
                if (table.Orientation == Orientation.Horizontal)
                {
                    SetAnimationWidthValue(0.0f, table.UITransform.Width);
                }
                else if (table.Orientation == Orientation.Vertical)
                {
                    SetAnimationHeightValue(0.0f, table.UITransform.Height);
                }
            }
            else if (scrollView != null)
            {
                if (scrollView.ScrollHorizontally)
                {
                    SetAnimationWidthValue(0.0f, scrollView.Viewport.Width);
                }
                else if (scrollView.ScrollVertically)
                {
                    SetAnimationHeightValue(0.0f, scrollView.Viewport.Height);
                }
            }
        }

        protected override void Load()
        {
            base.Load();

            this.table = base.GetComponent<UITable1D>();
            this.scrollView = base.GetComponent<UIScrollView>();
        }

        protected override void Unload()
        {
            this.scrollView = null;
            this.table = null;

            base.Unload();
        }

        protected override void OnBeginShow(bool instant)
        {
            // The bounds are set before the base show, so the show animation starts with the new
            // size.
            this.SetAnimationValue();

            base.OnBeginShow(instant);
        }

        /// <summary>
        /// Does nothing if the popup has no animation controller or the controller has no width
        /// item.
        /// </summary>
        private void SetAnimationWidthValue(float minValue = 0.0f, float maxValue = 0.0f)
        {
            IUIAnimationControllerOwner uiAnimationControllerOwner = this;
            if (uiAnimationControllerOwner.AnimationController != null)
            {
                UIAnimationWidthItem uiAnimationWidthItem = uiAnimationControllerOwner.AnimationController.FindItem<UIAnimationWidthItem>();
                if (uiAnimationWidthItem != null)
                {
                    uiAnimationWidthItem.Interpolator.Min = minValue;
                    uiAnimationWidthItem.Interpolator.Max = maxValue;
                }
            }
        }

        /// <summary>
        /// Same as the width version, but for the height animation item.
        /// </summary>
        private void SetAnimationHeightValue(float minValue = 0.0f, float maxValue = 0.0f)
        {
            IUIAnimationControllerOwner uiAnimationControllerOwner = this;
            if (uiAnimationControllerOwner.AnimationController != null)
            {
                UIAnimationHeightItem uiAnimationWidthItem = uiAnimationControllerOwner.AnimationController.FindItem<UIAnimationHeightItem>();
                if (uiAnimationWidthItem != null)
                {
                    uiAnimationWidthItem.Interpolator.Min = minValue;
                    uiAnimationWidthItem.Interpolator.Max = maxValue;
                }
            }
        }
    }
}
