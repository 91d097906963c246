/*
 * Ties a button widget to a renderer of type T that is created with the component. The widget
 * forwards style binding, unload, atom allocation, validation, rendering, and visibility, position
 * and size changes to that renderer. Only validation and the transform notifications wait until
 * the widget is loaded.
 */
using UnityEngine;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
    [RequireComponent(typeof(UITransform))]
    [ExecuteInEditMode]
    public class UIButtonWidgetWithRenderer<T> : UIButtonWidget, IUIWidgetWithRenderer<T> where T : class, IUIWidgetRenderer, new()
    {

        /// <summary>
        /// The new() constraint lets each instance build its renderer at field initialisation, so
        /// WidgetRenderer starts out non-null.
        /// </summary>
        [SerializeField]
        private T widgetRenderer = new T();
        public T WidgetRenderer { get { return this.widgetRenderer; } }


        #region UIWidget Implementation
        protected override void PreBindStyle()
        {
            this.widgetRenderer.Bind(this);
        }

        /// <summary>
        /// Unbinds the renderer first, then base.Unload unregisters the responder from the
        /// interactivity manager.
        /// </summary>
        protected override void Unload()
        {
            this.widgetRenderer.Unbind();
            base.Unload();
        }

        protected override void AllocateAtoms()
        {
            this.widgetRenderer.AllocateAtoms();
        }
        protected override void DeallocateAtoms()
        {
            this.widgetRenderer.DeallocateAtoms();
        }

        protected override void OnValidate()
        {
            base.OnValidate();

            if (!this.Loaded)
            {
                return;
            }

            this.WidgetRenderer.OnValidate();
        }

        protected override void Render(UIPrimitiveDrawer drawer)
        {
            this.WidgetRenderer.Render(drawer);
        }

        /// <summary>
        /// Base runs first, so responder registration is updated before the renderer reacts to the
        /// new visibility.
        /// </summary>
        protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
        {
            base.OnTransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);

            if (this.Loaded)
            {
                this.WidgetRenderer.OnUITransformVisibleGloballyChanged(previouslyVisible, currentlyVisible);
            }
        }

        /// <summary>
        /// Sealed so subclasses cannot bypass the renderer. The flags (true, false) mean the
        /// position changed and the size did not; the size handler below sends (false, true).
        /// </summary>
        protected sealed override void OnTransformGlobalPositionChanged()
        {
            if (this.Loaded)
            {
                this.widgetRenderer.OnUITransformPositionOrSizeChanged(true, false);
            }
        }

        protected sealed override void OnTransformGlobalSizeChanged()
        {
            if (this.Loaded)
            {
                this.widgetRenderer.OnUITransformPositionOrSizeChanged(false, true);
            }
        }
        #endregion
    }
}
