/*
 * Overlays a highlight frame on a target UI component, coloured by its help-layer category, and
 * drives the shared tooltip box on hover. AttachTo stores the target, definition and box, sizes
 * the frame to the target, and subscribes to the target's rect changes and to mouse enter/leave.
 * It then colours the frame and shows it, and Detach removes those subscriptions and clears the
 * target. Subclasses supply the minimum size below which masked ancestors stop clipping the frame.
 */
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public abstract class HelpLayer_AbstractHighlight : UIShowable, IHelpLayerHighlight, IPrefabReferenced
    {
        protected abstract float MinHeight { get; }
        protected abstract float MinWidth { get; }

        [SerializeField]
        protected PrefabReference prefabReference;
        [SerializeField]
        protected UIControl control;
        [SerializeField]
        protected UIMaterialModifier fillColorer;
        [SerializeField]
        protected UIAbstractImage hoverBorderColorer;
        [SerializeField]
        protected List<UIAbstractImage> highlightBorders;

        private HelpLayerScreen helpLayerScreen;
        private HelpLayerScreen_TextBox textBox;
        private UIComponent target;
        private UITarget uiTarget;
        private HelpLayerElementDefinition definition;
        private HelpLayerCategoryDefinition categoryDefinition;
        private Rect lastTargetGlobalRect = Rect.zero;
        private Rect lastGlobalRect = Rect.zero;
        /// <summary>
        /// Extra style tag applied to the hover border while the pointer is over this highlight and
        /// cleared when hover ends.
        /// </summary>
        internal static readonly StaticString HoverBorder = new StaticString("HoverBorder");

        bool IHelpLayerHighlight.Shown => Shown;
        public UIComponent Target => target;
        /// <summary>
        /// Returns a reference to the stored field, so the text box reads this highlight's own copy
        /// when choosing anchors.
        /// </summary>
        public ref UITarget UITarget => ref uiTarget;
        public HelpLayerElementDefinition Definition => definition;
        public Framework.Guid PrefabGuid => prefabReference.Guid;
        public PrefabReference Prefab => prefabReference;

        void IHelpLayerHighlight.Show(bool instant)
        {
            // The interface's instant flag is forwarded to the base show and hide.
            base.Show(instant);
        }

        void IHelpLayerHighlight.Hide(bool instant)
        {
            base.Hide(instant);
        }

        public void AttachTo(HelpLayerScreen helpLayerScreen, ref UITarget uiTarget, UIComponent target, HelpLayerElementDefinition definition, HelpLayerScreen_TextBox textBox, HelpLayerCategoryDefinition categoryDefinition)
        {
            this.helpLayerScreen = helpLayerScreen;
            this.uiTarget = uiTarget;
            this.target = target;
            this.definition = definition;
            this.categoryDefinition = categoryDefinition;
            this.textBox = textBox;

            // Reset so UpdatePosition does not skip because the new target happens to match a rect
            // cached from an earlier attachment.
            lastTargetGlobalRect = Rect.zero;
            lastGlobalRect = Rect.zero;
            UpdatePosition();

            // Every handler added here is removed in Detach, which also needs target still set to
            // unsubscribe.
            this.target.UITransform.GlobalPositionOrSizeChange += Target_GlobalPositionOrSizeChange;
            control.MouseEnter += Control_MouseEnter;
            control.MouseLeave += Control_MouseLeave;
            fillColorer.SetColor(this.categoryDefinition.HighlightFillColor);
            SetHighlightBordersColor(this.categoryDefinition);
            Show();
        }

        public void Detach()
        {
            Hide();

            hoverBorderColorer.StyleController.ClearAdditionalTags();
            control.MouseLeave -= Control_MouseLeave;
            control.MouseEnter -= Control_MouseEnter;
            target.UITransform.GlobalPositionOrSizeChange -= Target_GlobalPositionOrSizeChange;

            lastTargetGlobalRect = Rect.zero;
            lastGlobalRect = Rect.zero;
            target = null;
        }

        /// <summary>
        /// Skips when the target's rect is unchanged. Otherwise it clips the rect to each ancestor
        /// carrying a UIMask or UIImageEffect, walking upward while the rect still meets the
        /// minimum size. Example: target x 0–200, masked parent x 50–150, so the rect becomes
        /// 50–150. With MinWidth 120 that width of 100 stops the walk, but the clipped rect is
        /// kept. A target already below the minimum is not clipped at all.
        /// </summary>
        public void UpdatePosition()
        {
            Rect newRect = Target.UITransform.GlobalRect;
            if (newRect == lastTargetGlobalRect)
                return;

            lastTargetGlobalRect = newRect;
            float minHeight = MinHeight;
            float minWidth = MinWidth;

            if (newRect.width >= minWidth && newRect.height >= minHeight)
            {
                UITransform parent = target.UITransform.Parent;
                while (parent != null)
                {
                    if (parent.GetComponent<Cyrotor.UI.Masks.UIMask>() != null || 
                        parent.GetComponent<UIImageEffect>() != null)
                    {
                        Rect parentRect = parent.GlobalRect;
                        newRect.xMin = Mathf.Max(newRect.xMin, parentRect.xMin);
                        newRect.xMax = Mathf.Min(newRect.xMax, parentRect.xMax);
                        newRect.yMin = Mathf.Max(newRect.yMin, parentRect.yMin);
                        newRect.yMax = Mathf.Min(newRect.yMax, parentRect.yMax);

                        if (newRect.width < minWidth || newRect.height < minHeight)
                            break;
                    }
                    parent = parent.Parent;
                }
            }

            lastTargetGlobalRect = newRect;
            // The custom offset is applied after clipping, so it can grow the frame past a mask's
            // bounds.
            if (uiTarget.UseCustomOffset)
            {
                newRect.position += uiTarget.PositionOffset;
                newRect.size += uiTarget.SizeOffset;
            }

            UITransform.Rect = newRect;
        }

        protected void SetHighlightBordersColor(HelpLayerCategoryDefinition categoryDefinition)
        {
            int count = highlightBorders.Count;
            for (int i = 0; i < count; i++)
            {
                highlightBorders[i].Gradient = categoryDefinition.HighlightBorderGradient;
            }
        }

        private void Control_MouseEnter(IUIControl control, Vector2 position)
        {
            // Ends the hover of whichever other highlight the box is showing, so only one hover
            // border is lit at a time.
            if (textBox.Highlight != null && textBox.Highlight != this)
                textBox.Highlight.OnHoverEnd();

            OnHoverStart();
        }

        private void Control_MouseLeave(IUIControl control, Vector2 position)
        {
            OnHoverEnd();
        }

        private void OnHoverStart()
        {
            textBox.Bind(this);
            hoverBorderColorer.StyleController.SetAdditionalTag(HelpLayer_AbstractHighlight.HoverBorder);
        }

        private void OnHoverEnd()
        {
            hoverBorderColorer.StyleController.ClearAdditionalTags();
            // Releases the box only if it still shows this highlight.
            textBox.UnbindIfStillBound(this);
        }

        private void Target_GlobalPositionOrSizeChange(bool positionChanged, bool sizeChanged)
        {
            UpdatePosition();
        }
    }
}
