/*
 * Drives one entry of a settlement's construction queue view. It shows the constructible's
 * portrait, a repeatable marker, the remaining turns and a tooltip, and lets the player cancel the
 * entry, complete it in god mode or drag it to reorder. The owning panel calls Bind with the
 * construction info and itself, then Refresh with the queue index. Refresh refuses to run unless
 * the bound name matches. A drag started here is handed to the panel, which then calls the
 * IDraggedItem callbacks that move the item inside the panel's bounds. Orders go through a single
 * tracked ticket, and the item stays non-interactive while that ticket is pending or while the end
 * turn locks the UI.
 */
#define UNITY_ASSERTIONS
using System;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class SettlementScreen_ConstructionQueueItem : UIComponent, IDraggedItem
    {
        [SerializeField] private ConstructibleItemPortrait constructiblePortrait;
        [SerializeField] private UIButton button;

        [SerializeField] private UITooltip tooltip;

        [SerializeField] private UITransform repeatableProject;
        [SerializeField] private AudioEventHandleReference removeConstructibleAudioHandle;
        [SerializeField] private UILabel remainingTurnsLabel;
        [SerializeField] private UIDragArea dragArea;
        [SerializeField] private StyleAdditionalTagListeners additionalDraggingTagsListeners;

        /// <summary>
        /// Created once and reused: Load binds it to the tooltip, each Refresh fills it from the
        /// construction info, and Unbind clears it.
        /// </summary>
        [NonSerialized] private ConstructibleItemTooltipTarget tooltipTarget = new ConstructibleItemTooltipTarget();

        /// <summary>
        /// Queue position from the last Refresh, sent as ConstructionIndex in complete and remove
        /// orders; Unload sets it to -1.
        /// </summary>
        private int indexInQueue;
        private SettlementScreen_ConstructionQueuePanel constructionQueuePanel;
        /// <summary>
        /// Offset from the item's top-left corner to the cursor at drag start, so the item keeps
        /// the same grip instead of snapping its corner under the mouse; ResetDragValues zeroes
        /// both offsets.
        /// </summary>
        private float initialGlobalXOffset;
        private float initialGlobalYOffset;
        /// <summary>
        /// Decides whether a cancel click asks for confirmation: only a value above zero shows the
        /// message box.
        /// </summary>
        private FixedPoint lastProductionInvestedInPercent = FixedPoint.Zero;
        /// <summary>
        /// Empty while unbound; Refresh and IsBoundTo compare against it.
        /// </summary>
        private StaticString lastConstructibleDefinitionName = StaticString.Empty;
        /// <summary>
        /// At most one pending order per item; while it is non-null, RefreshInteractivity keeps the
        /// item non-interactive.
        /// </summary>
        private PostOrderTicket orderTicket;
        public event Action<SettlementScreen_ConstructionQueueItem, Vector2> MouseEnter;
        public event Action<SettlementScreen_ConstructionQueueItem, Vector2> MouseLeave;

        public UITransform ItemUITransform => UITransform;

        #region IDraggingItem Implementation
        void IDraggedItem.OnDragStarted(ref DragDropWindow.Data data)
        {
        }

        void IDraggedItem.OnDragUpdated(ref DragDropWindow.Data data)
        {
            // With no hovered drop target the item stays where it was last placed.
            if (data.HoveredTarget == null) { return; }

            Vector2 mouseGlobalPosition = data.GlobalMousePosition;
            Rect targetGlobalRect = constructionQueuePanel.UITransform.GlobalRect;
            Rect currentGlobalRect = UITransform.GlobalRect;
            // X is clamped so the item stays between the panel's left edge and its right edge
            // minus the item width, e.g. panel x=100, width=400, item width=80 gives [100, 420],
            // so cursor 500 with offset 20 yields 420.
            float minWidth = targetGlobalRect.x;
            float maxWidth = targetGlobalRect.x + targetGlobalRect.width - UITransform.Width;
            float xPos = Mathf.Clamp(mouseGlobalPosition.x - initialGlobalXOffset, minWidth, maxWidth);
            // Negative part for how far the current rect sticks out past the panel's left edge
            // plus positive part past its right edge; zero while fully inside.
            float overlapX = Mathf.Min(currentGlobalRect.xMin - targetGlobalRect.xMin, 0) + Mathf.Max(currentGlobalRect.xMax - targetGlobalRect.xMax, 0);
            // Converts the clamped global X into the items table's local space, since the rect set
            // below is local.
            float localxPos = xPos - targetGlobalRect.x + overlapX - constructionQueuePanel.ConstructionQueueItemsTable.UITransform.X;

            float minHeight = targetGlobalRect.y;
            float maxHeight = targetGlobalRect.y + targetGlobalRect.height - UITransform.Height;
            // Same clamp on Y, then made relative to the items group: subtracting the panel y and
            // then (group y - panel y) equals clamped y minus group y, e.g. panel y=50,
            // height=300, item height=40, group y=80, cursor 200, offset 10 gives 190 - 80 = 110.
            float yPos = Mathf.Clamp(mouseGlobalPosition.y - initialGlobalYOffset, minHeight, maxHeight) - targetGlobalRect.y - (constructionQueuePanel.ConstructionQueueItemsGroup.UITransform.GlobalRect.y - targetGlobalRect.y);
            UITransform.Rect = new Rect(localxPos, yPos, UITransform.Rect.width, UITransform.Rect.height);
        }

        /// <summary>
        /// Both cancel and completion only restore the item's own drag state and button.
        /// </summary>
        void IDraggedItem.OnDragCancelled(ref DragDropWindow.Data data)
        {
            ResetDragValues();
        }

        void IDraggedItem.OnDragCompleted(ref DragDropWindow.Data data)
        {
            ResetDragValues();
        }
        #endregion

        /// <summary>
        /// Lets the panel match a queue entry to an existing item by definition name; an unbound
        /// item never matches a non-empty name.
        /// </summary>
        public bool IsBoundTo(in StaticString constructibleDefinitionName)
        {
            return lastConstructibleDefinitionName == constructibleDefinitionName;
        }

        public void SetTooltipAnchor(UITransform tooltipAnchor)
        {
            tooltip.Anchor = tooltipAnchor;
        }

        #region Bind/Unbind/Refresh
        /// <summary>
        /// Must run before Refresh. It stores the panel used by drag and click handling and sets
        /// the visuals from the definition, falling back to a white texture when no UI mapper
        /// exists.
        /// </summary>
        public void Bind(ref ConstructionInfo constructionInfo, SettlementScreen_ConstructionQueuePanel constructionQueuePanel)
        {
            this.constructionQueuePanel = constructionQueuePanel;

            ConstructibleDefinition constructibleDefinition = GameUtils.GetConstructibleDefinition(constructionInfo.ConstructibleDefinitionName);
            ConstructibleUIMapper constructibleUIMapper = global::Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(constructionInfo.ConstructibleDefinitionName);

            constructiblePortrait.Refresh(constructibleDefinition);
            constructiblePortrait.ConstructibleTexture = constructibleUIMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Small) ?? UITexture.White;
            // The repeatable marker is shown only for RepeatableDefinition.
            repeatableProject.UITransform.VisibleSelf = constructibleDefinition is RepeatableDefinition;

            lastConstructibleDefinitionName = constructionInfo.ConstructibleDefinitionName;
        }

        /// <summary>
        /// Cancels any pending order and resets state, so Refresh logs an error until the item is
        /// bound again.
        /// </summary>
        public void Unbind()
        {
            constructionQueuePanel = null;
            lastProductionInvestedInPercent = FixedPoint.Zero;
            orderTicket?.Cancel();
            lastConstructibleDefinitionName = StaticString.Empty;
            tooltipTarget.Clear();
        }

        public void Refresh(ref ConstructionInfo constructionInfo, int indexInQueue)
        {
            // Guards against refreshing stale data, such as an item bound to another entry or one
            // already unbound.
            if (StaticString.IsNullOrEmpty(lastConstructibleDefinitionName) || lastConstructibleDefinitionName != constructionInfo.ConstructibleDefinitionName)
            {
                Diagnostics.LogError($"Trying to refresh {gameObject.name} without correctly binding it to {constructionInfo.ConstructibleDefinitionName} it first !");
                return;
            }

            this.indexInQueue = indexInQueue;
            lastProductionInvestedInPercent = constructionInfo.ProductionInvestedInPercent;

            int turnsRemaining = default;
            FixedPoint totalCost = default;
            FixedPoint progressNumerator = default;
            // Fills the three ref values from the construction info; only turnsRemaining is
            // displayed here.
            GameUtils.Settlement.GetProgressInformation(ref constructionInfo, ref turnsRemaining, ref totalCost, ref progressNumerator, true);

            remainingTurnsLabel.Text = turnsRemaining.FormatDuration(true);

            tooltipTarget.Refresh(ref constructionInfo);
            tooltip.OnContentChanged();

            // Interactivity is refreshed first because RefreshTags reads InteractiveSelf.
            RefreshInteractivity();
            RefreshTags();
        }

        #endregion

        #region Load/Unload

        /// <summary>
        /// Child controls are loaded before base.Load and before their events are subscribed, so
        /// the handlers attach to loaded controls.
        /// </summary>
        protected override void Load()
        {
            button.LoadIfNecessary();
            dragArea.LoadIfNecessary();

            base.Load();

            button.LeftClick += Button_LeftClick;
            dragArea.MouseEnter += DragArea_MouseEnter;
            dragArea.MouseLeave += DragArea_MouseLeave;
            dragArea.DragStart += DragArea_DragStart;

            additionalDraggingTagsListeners.Reload();

            tooltip.Bind(TooltipUtils.Constructible, tooltipTarget, tooltipTarget);
        }

        /// <summary>
        /// Mirrors Load: it unsubscribes the same four handlers, unloads tag listeners and unbinds
        /// the tooltip before base.Unload.
        /// </summary>
        protected override void Unload()
        {
            indexInQueue = -1;

            button.LeftClick -= Button_LeftClick;
            dragArea.MouseEnter -= DragArea_MouseEnter;
            dragArea.MouseLeave -= DragArea_MouseLeave;
            dragArea.DragStart -= DragArea_DragStart;

            additionalDraggingTagsListeners.Unload();

            tooltip.Unbind(true);
            base.Unload();
        }
        #endregion

        #region Drag Handling

        /// <summary>
        /// Applies only the Dragging style tag and resets and disables the button, so the press
        /// that started the drag doesn't also count as a cancel click. It then records the grip
        /// offsets, the X offset net of the table margin, and lets the panel take over the drag.
        /// </summary>
        private void StartDrag()
        {
            additionalDraggingTagsListeners.ClearTags(false, false);
            additionalDraggingTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Dragging, false, false);
            additionalDraggingTagsListeners.ApplyTags(false);
            button.ResetState();
            button.enabled = false;
            Rect currentGlobalRect = UITransform.GlobalRect;
            Vector2 mouseGlobalPosition = InputUtils.GetUIGlobalMousePosition();
            initialGlobalXOffset = mouseGlobalPosition.x - currentGlobalRect.x - constructionQueuePanel.ConstructionQueueItemsTable.Margin;
            initialGlobalYOffset = mouseGlobalPosition.y - currentGlobalRect.y;
            constructionQueuePanel.StartDrag(this);
        }

        private void ResetDragValues()
        {
            additionalDraggingTagsListeners.ClearTags(true, false);
            initialGlobalXOffset = 0;
            initialGlobalYOffset = 0;
            button.enabled = true;
        }

        #endregion

        private void RefreshInteractivity()
        {
            // Interactive only when no order is pending and the end-turn lock is off.
            UITransform.InteractiveSelf = orderTicket == null && Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn == false;
        }

        private void RefreshTags()
        {
            // Tags are cleared before being reapplied; if the definition can't be found, the stamp
            // is left with no tags.
            if (Stamp.IsLoaded == false) { return; }
            Stamp.ClearTags();

            ConstructibleDefinition constructibleDefinition = GameUtils.GetConstructibleDefinition(lastConstructibleDefinitionName);
            if (constructibleDefinition == null) { return; }

            TutorialHelper.SetConstructibleItemTags(constructibleDefinition, ref Stamp, UITransform.InteractiveSelf, ConstructionFailureFlags.None);
        }

        /// <summary>
        /// Replaces any pending ticket and disables interaction immediately, without waiting for a
        /// refresh; the completion and cancel callbacks clear the ticket and recompute
        /// interactivity.
        /// </summary>
        private void SendAndTrackOrder(Order order)
        {
            orderTicket?.Cancel();
            UITransform.InteractiveSelf = false;
            orderTicket = SandboxManager.PostAndTrackOrder(order);
            orderTicket.UponCompletion(OrderTicket_UponCompletion).UponCancel(OrderTicket_UponCancel).UponException(OrderTicket_UponException);
        }

        #region UI Callbacks

        /// <summary>
        /// Checked in this order: click-to-drag (unless the panel's click-to-dequeue is on) starts
        /// a drag, god mode completes the entry, invested production asks for confirmation, and
        /// anything else cancels at once.
        /// </summary>
        private void Button_LeftClick(IUIButton button)
        {
            if (SettingUtils.ActivateDragDropMovementByClick && !constructionQueuePanel.IsClickToDequeueActivated)
            {
                StartDrag();
                return;
            }

            if (GodMode.Enabled)
            {
                SendCompleteConstructibleOrder(indexInQueue);
                return;
            }

            // No need for a confirmation if there is no production investment
            if (lastProductionInvestedInPercent > FixedPoint.Zero)
            {
                string constructibleName = global::Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper<ConstructibleUIMapper>(lastConstructibleDefinitionName)?.Title ?? TextUtils.ErrorText("Missing UIMapper");
                string message = TextUtils.Localize("%SettlementScreenCancelConstructibleMessageBoxTitle", constructibleName, true);

                MessageModalWindow.ShowMessage(new MessageModalWindow.Message()
                {
                    Title = message,
                    Buttons = new MessageBoxButton.Data[]
                    {
                        new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
                        new MessageBoxButton.Data(MessageBox.Choice.Ok, () => SendCancelConstructionOrder(indexInQueue), false)
                    }
                });
                return;
            }

            SendCancelConstructionOrder(indexInQueue);
        }

        private void SendCompleteConstructibleOrder(int constructionIndex)
        {
            Order order = null;

            // Empire-wide participation entries are completed by their empire-wide construction
            // name; every other entry is completed by index in the settlement under the cursor.
            EmpireWideConstructionParticipationDefinition empireConstructibleDefinition = GameUtils.GetConstructibleDefinition(lastConstructibleDefinitionName) as EmpireWideConstructionParticipationDefinition;
            if (empireConstructibleDefinition != null)
            {
                order = new OrderCompleteEmpireWideConstruction
                {
                    EmpireWideConstructionName = empireConstructibleDefinition.EmpireWideConstructionReference.ElementName,
                };
            }
            else
            {
                order = new OrderCompleteConstructionAt
                {
                    SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
                    ConstructionIndex = constructionIndex,
                };
            }

            SendAndTrackOrder(order);
        }

        /// <returns>Returns whether the cancel order as been successfully sent.</returns>
        private bool SendCancelConstructionOrder(int constructionIndex)
        {
            // Targets the settlement under the cursor by its GUID and this item's queue index.
            Order order = new OrderRemoveConstructionAt
            {
                SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
                ConstructionIndex = constructionIndex,
            };

            SendAndTrackOrder(order);

            // The removal sound plays as soon as the order is posted, not when it completes.
            UIServiceAccessManager.AudioService.Post2DEvent(removeConstructibleAudioHandle.Value);
            return true;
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
            // Skipped when either click-to-drag or click-to-dequeue is active, because in those
            // modes a click decides what happens.
            if (SettingUtils.ActivateDragDropMovementByClick || constructionQueuePanel.IsClickToDequeueActivated) { return; }

            StartDrag();
        }

        #endregion

        #region Orders Callbacks

        private void OrderTicket_UponCompletion()
        {
            orderTicket = null;
            RefreshInteractivity();
        }

        private void OrderTicket_UponCancel()
        {
            orderTicket = null;
            RefreshInteractivity();
        }

        /// <summary>
        /// The exception is logged and the ticket dropped.
        /// </summary>
        private void OrderTicket_UponException(Exception e)
        {
            Diagnostics.LogException(e);
            orderTicket = null;
        }

        #endregion
    }
}
