/*
 * Abstract base for drawable UI components. On Load it registers a render request with
 * UIRenderingManager and binds its style controller; Unload undoes both in reverse order. When
 * visibility, sorting range, layer or group changes while loaded, the request is refreshed.
 * BindRenderCommands then adds, per view, one command that invokes the subclass Render when the
 * widget is visible and the view accepts its group and layer. Subclasses hook into loading through
 * AllocateAtoms, DeallocateAtoms and PreBindStyle.
 */
using UnityEngine;
using UnityEngine.UI;



using Cyrotor.Graphics.Meshes;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Interactables;



using Cyrotor.UI.Renderers;

using Cyrotor.UI.Binding;
using Cyrotor.UI.Styles.Scene;


using Cyrotor.Mercury.UI;


namespace Cyrotor.Mercury.UI
{
    [RequireComponent(typeof(UITransform))]
    [ExecuteInEditMode]
    public abstract class UIWidget : UIIndexedComponent, IUIStyleTarget
    {
        [SerializeField, HideInInspector]
        private UIStyleController styleController;



        private WidgetRenderRequest renderRequest;




        /// <summary>
        /// Returns a reference to the serialized field, so callers can modify or replace the stored
        /// controller directly.
        /// </summary>
        public ref UIStyleController StyleController { get => ref this.styleController; }

        /// <summary>
        /// True only when the component is enabled, up to date and its transform is visible
        /// globally.
        /// </summary>
        private bool VisibleGlobally => this.enabled && base.IsUpToDate && this.UITransform.VisibleGlobally;


        public bool IsStyleValueApplied(StaticString identifier)
        {
            return styleController.ContainsValue(identifier);
        }




        /// <summary>
        /// Atoms are allocated before the render request exists, and PreBindStyle runs before the
        /// style controller binds, so subclass setup there comes before binding.
        /// </summary>
        protected override void Load()
        {
            base.Load();
            this.AllocateAtoms();
            this.renderRequest = new WidgetRenderRequest(this);
            UIRenderingManager.Instance.AddRenderRequest(this.renderRequest);
            this.PreBindStyle();
            this.styleController.Bind(this);
        }

        /// <summary>
        /// Reverse of Load. The request is removed only while a manager instance still exists.
        /// </summary>
        protected override void Unload()
        {
            this.styleController.Unbind();

            if (UIRenderingManager.Instance != null)
            {
                UIRenderingManager.Instance.RemoveRenderRequest(this.renderRequest);
            }

            this.renderRequest = null;
            this.DeallocateAtoms();



            base.Unload();
        }

        protected override void OnReactivityChanged(ref UIReactivityState reactivityState, bool instant)
        {

            styleController.UpdateReactivity(ref reactivityState, instant);
        }

        protected virtual void PreBindStyle()
        {
        }

        protected virtual void AllocateAtoms()
        {
        }

        protected virtual void DeallocateAtoms()
        {
        }

        /// <summary>
        /// The Loaded check avoids refreshing a request that does not exist, before Load has
        /// created it or after Unload has cleared it; the three handlers below do the same.
        /// </summary>
        protected override void OnTransformVisibleGloballyChanged(bool previouslyVisible, bool currentlyVisible)
        {

            if (this.Loaded)
            {
                UIRenderingManager.Instance.RefreshRenderRequest(this.renderRequest);
            }

        }

        protected override void OnSortingRangeChanged(IndexRange previousRange, IndexRange currentRange)
        {

            if (this.Loaded)
            {
                UIRenderingManager.Instance.RefreshRenderRequest(this.renderRequest);
            }

        }

        protected override void OnTransformLayerIdentifierGloballyChanged(int previousLayerIndex, int layerIndex)
        {

            if (this.Loaded)
            {
                UIRenderingManager.Instance.RefreshRenderRequest(this.renderRequest);
            }

        }

        protected override void OnTransformGroupIndexGloballyChanged(int previousGroupIndex, int groupIndex)
        {

            if (this.Loaded)
            {
                UIRenderingManager.Instance.RefreshRenderRequest(this.renderRequest);
            }
            
        }


        protected abstract void Render(UIPrimitiveDrawer drawer);


        /// <summary>
        /// Render request owned by one widget, which the manager asks for commands view by view.
        /// </summary>
        protected class WidgetRenderRequest : UIAbstractRenderRequest
        {
            private UIWidget widget;

            public WidgetRenderRequest(UIWidget widget) : base(widget)
            {
                this.widget = widget;
            }

            public override void BindRenderCommands(UIView view)
            {
                // An invisible widget, or a view that excludes the widget's group or layer, gets
                // no command. Otherwise one command carries the sorting index, the layer and the
                // Render delegate.
                if (this.widget.VisibleGlobally && view.ShouldBeViewed(this.widget.GroupIndex, this.widget.LayerIdentifier))
                {
                    UIRenderCommand renderCommand = new UIRenderCommand(this.widget.SortingIndex, view, this.widget.LayerIdentifier, this.widget.Render, owner);
                    this.AddRenderCommand(view, ref renderCommand);
                }
            }
        }


    }
}
