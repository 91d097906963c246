/*
 * Runs one drag-and-drop operation at a time. StartDragDrop shows the window, adds a dragging
 * cursor key and copies the caller's target lists, without nulls, into reused working lists. It
 * then builds a Data value that every participant receives by reference. While a drag is in
 * progress, SpecificUpdate tracks the mouse, picks the hovered target and notifies the
 * participants. CatchInputEvent completes the drag on the left-button edge chosen by the mode, or
 * cancels it on an exit event. Both paths end in OnDragDropStopped, which restores the item,
 * resets Data, removes the cursor key and hides the window.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;

#pragma warning disable 1591

namespace Cyrotor.Mercury.UI
{  
    public class DragDropWindow : GameWindow, IResetInteraction
    {
        /// <summary>
        /// State of the current drag, passed by ref to each callback. The readonly fields are fixed
        /// at start; HoveredTarget and GlobalMousePosition are rewritten by SpecificUpdate whenever
        /// the mouse moves. A default Data (null Client, Mode None) stands for no drag.
        /// </summary>
        public struct Data
        {
            internal Data(IDragDropClient client, IDraggedItem draggedItem, List<IDragDropTarget> validTargets, List<IDragDropTarget> invalidTargets, DragDropMode mode, bool hideItemOnStop)
            {
                Client = client;
                DraggedItem = draggedItem;
                ValidTargets = validTargets;
                // Counts are captured once, and every notification loop runs to these counts. A
                // null list gives zero, so the loops never index it.
                ValidTargetsCount = validTargets?.Count ?? 0;
                InvalidTargets = invalidTargets;
                InvalidTargetsCount = invalidTargets?.Count ?? 0;
                Mode = mode;
                HideDraggedItemOnStop = hideItemOnStop;
                HoveredTarget = null;
                GlobalMousePosition = Vector2.zero;
            }

            public readonly IDragDropClient Client;
            public readonly IDraggedItem DraggedItem;
            public readonly List<IDragDropTarget> ValidTargets;
            public readonly int ValidTargetsCount;
            public readonly List<IDragDropTarget> InvalidTargets;
            public readonly int InvalidTargetsCount;
            public readonly DragDropMode Mode;
            public readonly bool HideDraggedItemOnStop;

            public IDragDropTarget HoveredTarget;
            public Vector2 GlobalMousePosition ;
        }

        /// <summary>
        /// Selects which left-button edge ends the drag. None is the value in a default Data, so no
        /// input event matches it.
        /// </summary>
        public enum DragDropMode
        {
            None = 0,
            EndOnNextLeftMouseUp,
            EndOnNextLeftMouseDown
        }

        /// <summary>
        /// A mutable field rather than a property, so the window can pass this.CurrentData by ref
        /// to callbacks.
        /// </summary>
        public Data CurrentData;
        public IDraggedItem DraggedItem { get { return this.CurrentData.DraggedItem; } }
        public IDragDropTarget HoveredTarget { get { return this.CurrentData.HoveredTarget; } }
        public bool IsDragDropInProgress { get; private set; }

        /// <summary>
        /// Data refers to these lists rather than the caller's, because StartDragDrop copies the
        /// caller's entries in with AddRange. The caller's lists are therefore never cleared or
        /// filtered.
        /// </summary>
        private List<IDragDropTarget> workingValidTargets = new List<IDragDropTarget>();
        private List<IDragDropTarget> workingInvalidTargets = new List<IDragDropTarget>();
        private Vector2 previousMousePosition = Vector2.zero;
        /// <summary>
        /// Fetched in StartDragDrop and set to null in OnDragDropStopped, so the same instance that
        /// added the cursor key also removes it.
        /// </summary>
        private IMouseCursorService mouseCursorService = null;
        private IUIResetInteractionService resetInteractionService;

        //---------------------------------------------------------------
        // UIImplementation
        public override bool CatchInputEvent(ref Cyrotor.UI.InputEvent inputEvent)
        {
            // Input is intercepted only during a drag. The exit check comes first, and returning
            // true consumes the event so base handling does not see it.
            if (this.IsDragDropInProgress)
            {
                if(inputEvent.IsExitEvent())
                {
                    this.CancelDragDrop();
                    return true;
                }
                else if (inputEvent.IsLeftClickUp() && this.CurrentData.Mode == DragDropMode.EndOnNextLeftMouseUp)
                {
                    this.EndDrag();
                    return true;
                }
                else if (inputEvent.IsLeftClickDown() && this.CurrentData.Mode == DragDropMode.EndOnNextLeftMouseDown)
                {
                    this.EndDrag();
                    return true;
                }
                    
            }

            return base.CatchInputEvent(ref inputEvent);
        }

        //---------------------------------------------------------------
        // Logic
        public void StartDragDrop(IDragDropClient dragDropClient, IDraggedItem dragDropItem, List<IDragDropTarget> validDragDropTargets, List<IDragDropTarget> invalidDragDropTargets = null, bool hideDraggedItemWhenFinished = true)
        {
            // A Client left in Data means a previous drag never stopped. That drag is completed
            // rather than cancelled, which also hides the window, before the new one starts.
            if (this.CurrentData.Client != null)
            {
                Diagnostics.LogError($"[HGQC-7501] Starting a DragDrop while the previous Client {this.CurrentData.GetType().Name} is still active");
                this.EndDrag();
            }
            // When an argument is null, the method returns after any earlier drag was ended. No
            // drag is then in progress and the window stays hidden.
            if (dragDropClient == null || dragDropItem == null || validDragDropTargets == null)
                return;

            WindowsUtils.ShowWindow(this);

            this.mouseCursorService = Services.GetService<IMouseCursorService>();
            this.mouseCursorService.AddKey(MouseCursor.Keys.DraggingUIElement);

            this.workingValidTargets.Clear();
            this.workingValidTargets.AddRange(validDragDropTargets);
            // Null entries are removed so the hit test and the notification loops can dereference
            // every element.
            this.workingValidTargets.RemoveAll(v => v == null);

            this.workingInvalidTargets.Clear();
            if (invalidDragDropTargets != null)
            {
                this.workingInvalidTargets.AddRange(invalidDragDropTargets);
                this.workingInvalidTargets.RemoveAll(v => v == null);
            }

            // With the click-to-move setting on, the next left press drops the item; otherwise the
            // drop happens on release.
            var mode = SettingUtils.ActivateDragDropMovementByClick ? DragDropMode.EndOnNextLeftMouseDown : DragDropMode.EndOnNextLeftMouseUp;
            this.CurrentData = new Data(dragDropClient, dragDropItem, this.workingValidTargets, this.workingInvalidTargets, mode, hideDraggedItemWhenFinished);
            this.CurrentData.DraggedItem.ItemUITransform.VisibleSelf = true;
            // Puts the item on the layer named "DragDrop". Array.IndexOf returns -1 if no layer
            // has that name, which is also the value OnDragDropStopped restores.
            this.CurrentData.DraggedItem.ItemUITransform.LayerIdentifierSelf = Array.IndexOf<String>(Cyrotor.UI.UIHierarchyManager.Instance.LayerNames, "DragDrop");
            
            // Set before the start notifications so that callbacks already see a drag in progress.
            this.IsDragDropInProgress = true;

            NotifyDragDropStarted();
        }

        /// <summary>
        /// Does nothing when no drag is running. Otherwise it sends cancel callbacks and then the
        /// same teardown that completion uses.
        /// </summary>
        public void CancelDragDrop()
        {
            if (!IsDragDropInProgress)
                return;

            NotifyDragDropCancelled();
            OnDragDropStopped();
        }

        /// <summary>
        /// Runs its work on the first MoveNext and yields no frames.
        /// </summary>
        public IEnumerator ResetInteraction()
        {
            if (this.IsDragDropInProgress)
            {
                this.CancelDragDrop();
            }
            yield break;
        }

        //---------------------------------------------------------------
        // UIImplementation
        protected override IEnumerator PostLoad()
        {
            yield return base.PostLoad();
            // The service is looked up only after base PostLoad. OnBeginShow and OnBeginHide
            // depend on it, so the window must not be shown before PostLoad.
            resetInteractionService = Services.GetService<IUIResetInteractionService>();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);
            // The window is registered only while it is shown. Since StartDragDrop shows it, a
            // reset request during a drag reaches ResetInteraction.
            resetInteractionService.Add(this);
        }

        protected override void OnBeginHide(bool instant)
        {
            resetInteractionService.Remove(this);
            base.OnBeginHide(instant);
            // Another caller hid the window during a drag. Cancelling still sends the cancel
            // callbacks and releases the cursor key.
            if (IsDragDropInProgress)
            {
                Diagnostics.LogWarning("DragDropWindow should not be hidden by hand.");
                this.CancelDragDrop();
            }
        }

        protected override void SpecificUpdate()
        {
            base.SpecificUpdate();

            if (!this.IsDragDropInProgress)
                return;

            var inputMousePosition = InputUtils.GetUIGlobalMousePosition();
            // Skips the hit test and all callbacks while the mouse is still. GlobalMousePosition
            // starts at zero, so a mouse resting exactly at (0,0) produces no update until it
            // moves.
            if(CurrentData.GlobalMousePosition == inputMousePosition )
            {
                return;
            }
            CurrentData.GlobalMousePosition = inputMousePosition;
            // The first valid target whose transform contains the point wins, so earlier list
            // entries take priority over overlapping later ones. Invalid targets are never
            // hovered.
            CurrentData.HoveredTarget = null;
            for (int i = 0; i < this.CurrentData.ValidTargetsCount; i++)
            {
                bool containPosition = CurrentData.ValidTargets[i].ItemUITransform.Contains(inputMousePosition);
                this.CurrentData.HoveredTarget = containPosition ? this.CurrentData.ValidTargets[i] : null;
                if (containPosition) break;
            }

            // Updates go to the client, then the item, then each valid target; invalid targets
            // receive no update.
            this.CurrentData.Client.OnDragDropUpdated(ref this.CurrentData);
            this.CurrentData.DraggedItem.OnDragUpdated(ref this.CurrentData);
            for (int i = 0; i < this.CurrentData.ValidTargetsCount; i++)
            {
                this.CurrentData.ValidTargets[i].OnDragDropUpdated(ref this.CurrentData);
            }
        }

        //---------------------------------------------------------------
        // Logic
        private void NotifyDragDropStarted()
        {
            // The start notification goes to the item and to both target lists; the client
            // receives no start callback here.
            this.CurrentData.DraggedItem.OnDragStarted(ref this.CurrentData);
            for (int i = 0; i < this.CurrentData.ValidTargetsCount; i++)
            {
                this.CurrentData.ValidTargets[i].OnDragDropStarted(ref this.CurrentData);
            }
            for (int i = 0; i < this.CurrentData.InvalidTargetsCount; i++)
            {
                this.CurrentData.InvalidTargets[i].OnDragDropStarted(ref this.CurrentData);
            }
        }

        private void NotifyDragDropCompleted()
        {
            // HoveredTarget still holds the value from the last mouse move, so the drop target
            // that participants see is not recomputed at the click.
            this.CurrentData.Client.OnDragDropCompleted(ref this.CurrentData);
            this.CurrentData.DraggedItem.OnDragCompleted(ref this.CurrentData);
            for (int i = 0; i < this.CurrentData.ValidTargetsCount; i++)
            {
                this.CurrentData.ValidTargets[i].OnDragDropCompleted(ref this.CurrentData);
            }
            for (int i = 0; i < this.CurrentData.InvalidTargetsCount; i++)
            {
                this.CurrentData.InvalidTargets[i].OnDragDropCompleted(ref this.CurrentData);
            }
        }

        private void NotifyDragDropCancelled()
        {
            this.CurrentData.Client.OnDragDropCancelled(ref this.CurrentData);
            this.CurrentData.DraggedItem.OnDragCancelled(ref this.CurrentData);
            for (int i = 0; i < this.CurrentData.ValidTargetsCount; i++)
            {
                this.CurrentData.ValidTargets[i].OnDragDropCancelled(ref this.CurrentData);
            }
            for (int i = 0; i < this.CurrentData.InvalidTargetsCount; i++)
            {
                this.CurrentData.InvalidTargets[i].OnDragDropCancelled(ref this.CurrentData);
            }
        }

        /// <summary>
        /// Completion callbacks run before teardown, so they still see the full Data.
        /// </summary>
        private void EndDrag()
        {
            this.NotifyDragDropCompleted();
            this.OnDragDropStopped();
        }

        private void OnDragDropStopped()
        {
            // Cleared before HideWindow below, so OnBeginHide does not treat this hide as a manual
            // one and cancel again.
            IsDragDropInProgress = false;
            this.CurrentData.DraggedItem.ItemUITransform.LayerIdentifierSelf = -1;

            // Read before Data is reset on the next line, which would make this flag false.
            if (this.CurrentData.HideDraggedItemOnStop)
                this.CurrentData.DraggedItem.ItemUITransform.VisibleSelf = false;

            // A default Data has a null Client and Mode None, so StartDragDrop's leftover check
            // and CatchInputEvent both see no drag.
            this.CurrentData = new Data();
            this.workingValidTargets.Clear();
            this.workingInvalidTargets.Clear();

            this.mouseCursorService.RemoveKey(MouseCursor.Keys.DraggingUIElement);
            this.mouseCursorService = null;

            WindowsUtils.HideWindow(this);
        }
    }
}
