/*
 * A unit list item that can be clicked or dragged inside a container. Load loads its button and
 * drag area and subscribes to their events, and each handler re-raises an event that carries this
 * item. When a drag starts, the item records where inside its rect the mouse grabbed it, disables
 * its button and adds a Dragging style tag. Each drag update then moves the item inside the
 * container given to SetDragDropContainer while keeping that grab offset. Cancelling, completing
 * and Unbind all go through ResetDragValues, which clears the tags, zeroes the offsets and
 * re-enables the button.
 */
namespace Cyrotor.Mercury.UI
{
    using System;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Renderers;
    using UnityEngine;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.UI.Helpers;
    using Cyrotor.UI;

    public class UnitItem_DragArea : UnitItem2, IDraggedItem
    {
        // EVENTS -----------------------------------------------------------------
        public event Action<UnitItem_DragArea> LeftClick;
        public event Action<UnitItem_DragArea, Vector2> DragStart;
        public event Action<UnitItem_DragArea, Vector2> MouseEnter;
        public event Action<UnitItem_DragArea, Vector2> MouseLeave;
        // FIELDS -----------------------------------------------------------------
        [Header("Button")]
        [SerializeField] protected UIButton button;
        [Header("DragArea")]
        [SerializeField] private UIDragArea dragArea;
        [SerializeField] private StyleAdditionalTagListeners additionalDraggingTagsListeners;
        private Vector2 initialOffset = Vector2.zero;
        /// <summary>
        /// OnDragUpdated reads this container's rect, so it has to be set through
        /// SetDragDropContainer before a drag moves the item. Unbind sets it back to null.
        /// </summary>
        private UITransform dragDropContainer;
        /// <summary>
        /// These two offsets are the distance from the item's left and top edges to the mouse at
        /// drag start, in global UI coordinates.
        /// </summary>
        private float initialGlobalXOffset = 0f;
        private float initialGlobalYOffset = 0f;
        // PUBLIC PROPERTIES ------------------------------------------------------
        public UITransform ItemUITransform => UITransform;
        // PUBLIC METHODS ---------------------------------------------------------
        public void SetInteractive(bool value)
        {
            UITransform.InteractiveSelf = value;
        }
        public void SetDragDropContainer(UITransform uiTransform)
        {
            dragDropContainer = uiTransform;
        }
        // DRAG UNTILITIES  --------------------------------------------------------
        void IDraggedItem.OnDragStarted(ref DragDropWindow.Data data)
        {
            // Clearing first leaves Dragging as the only additional tag while the item is held.
            // ResetDragValues removes it again.
            additionalDraggingTagsListeners.ClearTags(false, false);
            additionalDraggingTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Dragging, false, false);
            additionalDraggingTagsListeners.ApplyTags(false);

            button.ResetState();
            button.enabled = false; // It feels weird to have this button holded/focus as a Item is held
            Rect globalRectRect = UITransform.GlobalRect;
            Vector2 globalMousePosition = InputUtils.GetUIGlobalMousePosition();
            // Example: a mouse at (130, 210) over an item whose global rect starts at (100, 200)
            // gives offsets of 30 and 10. That grab point then stays under the cursor as the item
            // moves.
            initialGlobalXOffset = globalMousePosition.x - globalRectRect.x;
            initialGlobalYOffset = globalMousePosition.y - globalRectRect.y;
        }
        void IDraggedItem.OnDragUpdated(ref DragDropWindow.Data data)
        {
            // With no hovered target, the item stays where the last update left it.
            if (data.HoveredTarget == null)
            {
                return;
            }
            // Get positions & size of the container
            Vector2 globalMousePosition = data.GlobalMousePosition;
            // The container rect bounds the move, and the item's own rect supplies the height used
            // for the vertical shift.
            Rect dragDropContainerRect = dragDropContainer.UITransform.GlobalRect;
            Rect uiTransformRect = UITransform.GlobalRect;
            // Compute the new position
            // Make sure it can't go farther than right
            float clampedLocalXPos = Mathf.Clamp(globalMousePosition.x - initialGlobalXOffset, dragDropContainerRect.x, dragDropContainerRect.x + dragDropContainerRect.width - UITransform.Width) - dragDropContainerRect.x - dragDropContainer.UITransform.X;
            // Make sure it can't go higher than bottom and lower than top
            float clampedLocalYPos = Mathf.Clamp(globalMousePosition.y - initialGlobalYOffset, dragDropContainerRect.y, dragDropContainerRect.y + dragDropContainerRect.height - UITransform.Height) - dragDropContainerRect.y - (dragDropContainer.UITransform.GlobalRect.y - dragDropContainerRect.y) - uiTransformRect.height / 2;
            // X is clamped so the item's left edge stays between the container's left edge and the
            // container's right edge minus the item width, then converted to local space. Example:
            // mouse x 500, offset 20, container x 100, width 400 and item width 50 give clamp(480,
            // 100, 450) = 450. Subtracting 100 leaves 350 before the container's X is subtracted.
            // Y is clamped the same way and then reduced by half the item's height. Only the
            // position changes, and width and height are kept.
            UITransform.Rect = new Rect(clampedLocalXPos, clampedLocalYPos, UITransform.Rect.width, UITransform.Rect.height);
        }
        void IDraggedItem.OnDragCancelled(ref DragDropWindow.Data data)
        {
            ResetDragValues();
        }
        void IDraggedItem.OnDragCompleted(ref DragDropWindow.Data data)
        {
            ResetDragValues();
        }

        /// <summary>
        /// The container reference and drag state are reset before the base unbind. An item unbound
        /// during a drag therefore gets its tags cleared and its button re-enabled.
        /// </summary>
        public override void Unbind(bool instant = false)
        {
            dragDropContainer = null;
            ResetDragValues();
            base.Unbind(instant);
        }
        // UNITY CALLBACKS --------------------------------------------------------
        // PROTECTED METHODS ------------------------------------------------------
        protected override void Load()
        {
            // Load Buttons
            button.LoadIfNecessary();
            // Dragging
            dragArea.LoadIfNecessary();
            // The button and drag area are loaded before the base load and before their events are
            // subscribed.
            base.Load();
            // Bind events
            button.LeftClick += Button_LeftClick;
            dragArea.MouseEnter += DragArea_MouseEnter;
            dragArea.MouseLeave += DragArea_MouseLeave;
            dragArea.DragStart += DragArea_DragStart;

            additionalDraggingTagsListeners.Reload();
        }

        protected override void Unload()
        {
            // Unbind events... Weird this button still needs to exist for this method...
            button.LeftClick -= Button_LeftClick;
            // These removals match the subscriptions made in Load, and they run before the base
            // unload.
            dragArea.MouseEnter -= DragArea_MouseEnter;
            dragArea.MouseLeave -= DragArea_MouseLeave;
            dragArea.DragStart -= DragArea_DragStart;

            additionalDraggingTagsListeners.Unload();
            base.Unload();
        }
        // PRIVATE METHODS --------------------------------------------------------
        private void ResetDragValues()
        {
            additionalDraggingTagsListeners.ClearTags(true, false);
            initialGlobalXOffset = 0;
            initialGlobalYOffset = 0;
            button.enabled = true;
        }
        // EVENTS HANDLERS ------------------------------------------------------
        private void Button_LeftClick(IUIButton button)
        {
            // The tutorial controller is told about the interaction only when this item has a
            // loaded stamp. It is forced to update on every click, before LeftClick is raised.
            if (Stamp.IsLoaded)
            {
                Presentation.PresentationTutorialController.OnUIComponentInteraction(ref Stamp);
            }
            Presentation.PresentationTutorialController.ForceUpdate();
            LeftClick?.Invoke(this);
        }
        private void DragArea_MouseEnter(IUIControl control, Vector2 mousePosition)
        {
            MouseEnter?.Invoke(this, mousePosition);
        }
        private void DragArea_MouseLeave(IUIControl control, Vector2 mousePosition)
        {
            MouseLeave?.Invoke(this, mousePosition);
        }
        private void DragArea_DragStart(IUIDragArea dragArea, Vector2 mousePosition)
        {
            DragStart?.Invoke(this, mousePosition);
        }
    }
}
