/*
 * Displays a settlement's construction queue panel: the construction in progress, a horizontal row
 * of queued constructions, or the last finished construction when nothing is being built. Refresh
 * reads SettlementCursorSnapshot presentation data and keeps pooled queue rows in step with
 * CurrentConstructionInfos, reusing rows by construction definition name. A height animation
 * expands or collapses the panel, and the transitional Expanding/Collapsing state is resolved when
 * the animator stops. Queue rows can be dragged to reorder them or dropped on the current
 * construction; a drop that changes position posts an OrderMoveConstructionInConstructionQueue
 * through SandboxManager. PostLoad has to run before any refresh, drag or expand, because it
 * fetches the services, the drag window, the pool and the height animation item.
 */
using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Presentation;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Acts both as the drag client that owns a queue-row drag and as one of the two drop targets
	/// it registers, next to the current construction item.
	/// </summary>
	public class SettlementScreen_ConstructionQueuePanel : UIPanel, ISettlementScreenPanel, IDragDropClient, IDragDropTarget
	{
		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UILabel resourceStockLabel;

		[SerializeField]
		private UIToggle expandToggle;

		[SerializeField]
		private UITooltip expandToggleTooltip;

		[SerializeField]
		private UIShowable constructionGroupShowable;

		[SerializeField]
		private UIAnimatorComponent expandAnimator;

		[SerializeField]
		private UITransform currentConstructionSlot;

		[SerializeField]
		private SettlementScreen_CurrentConstructionItem currentConstructionItem;

		[SerializeField]
		private UITransform noPendingConstructionGroup;

		[Header("Construction Queue")]
		[SerializeField]
		private UITransform constructionQueueItemsGroup;

		[SerializeField]
		private UIScrollView constructionQueueItemsScrollView;

		[SerializeField]
		private UITable1D constructionQueueItemsTable;

		[SerializeField]
		private PrefabReference constructionQueueItemPrefab;

		[SerializeField]
		private UITransform draggedConstructionQueueItemGhost;

		[SerializeField]
		private UITransform clickToDequeueToggleGroup;

		[SerializeField]
		private UIToggle clickToDequeueToggle;

		[SerializeField]
		private UITransform dequeueItemAnchor;

		[SerializeField]
		private UITransform dequeueItems;

		[Header("No Construction")]
		[SerializeField]
		private UIShowable noConstructionShowable;

		[SerializeField]
		private UITransform lastConstructionGroup;

		[SerializeField]
		private SettlementScreen_LastConstructionItem lastConstructionItem;

		[SerializeField]
		private UIButton zoomToLastConstructionButton;

		/// <summary>
		/// Pool of queue-row instances parented under the table; it is loaded in PostLoad with the
		/// load and unload callbacks defined below.
		/// </summary>
		private Pool<SettlementScreen_ConstructionQueueItem> constructionQueueItemsPool;

		/// <summary>
		/// The row the pointer last entered, kept so the draggable-cursor key can be removed when
		/// that row leaves or is released.
		/// </summary>
		private SettlementScreen_ConstructionQueueItem hoveredConstructionQueueItem;

		private ISettlementScreen settlementScreen;

		private IMouseCursorService mouseCursorService;

		private DragDropWindow dragDropWindow;

		private IDraggedItem draggedItem;

		/// <summary>
		/// Height track of the expand animator; Expand rewrites its Min and Max so the animation
		/// runs between the current height and the preferred height.
		/// </summary>
		private IUIAnimationItem<float> expandHeightAnimationItem;

		/// <summary>
		/// Expanding and Collapsing are transitional states; ExpandAnimator_InProgressChange turns
		/// them into Expanded or Collapsed when the animation stops.
		/// </summary>
		[NonSerialized]
		private UIExpandState currentExpandState;

		private IDetectInputTypeService detectInputTypeService;

		/// <summary>
		/// Sibling index of the dragged row in the table when the drag started, or -1 when no drag
		/// is running.
		/// </summary>
		private int draggedItemOriginIndex = -1;

		/// <summary>
		/// Position of the dragged transform inside dragConstructionQueueItems, or -1 when no drag
		/// is running or the transform was taken out while hovering the current construction.
		/// </summary>
		private int draggedItemVirtualIndex = -1;

		/// <summary>
		/// Live rows in display order; during RefreshConstructionQueueItems, claimed rows leave a
		/// null in their old slot until the tail is released.
		/// </summary>
		private List<SettlementScreen_ConstructionQueueItem> constructionQueueItems = new List<SettlementScreen_ConstructionQueueItem>();

		/// <summary>
		/// Targets handed to the drag window, filled in PostLoad: the current construction item,
		/// then this panel.
		/// </summary>
		private List<IDragDropTarget> dragDropTargets = new List<IDragDropTarget>();

		/// <summary>
		/// Working copy of the row transforms during a drag, reordered to preview where the dragged
		/// row will land; cleared by ResetDragValues.
		/// </summary>
		private List<UITransform> dragConstructionQueueItems = new List<UITransform>();

		public UITransform ItemUITransform => UITransform;

		public bool IsClickToDequeueActivated => clickToDequeueToggle.State;

		public UITransform ConstructionQueueItemsGroup => constructionQueueItemsGroup;

		public UITable1D ConstructionQueueItemsTable => constructionQueueItemsTable;

		bool ISettlementScreenPanel.Shown => base.Shown;

		public void Expand(bool expand, bool instant = false)
		{
			// Collapsing an already collapsed panel does nothing; expanding returns early only
			// when the panel is already expanded and the animation's Max already equals the
			// preferred height.
			if (!expand && currentExpandState == UIExpandState.Collapsed)
			{
				return;
			}
			// The preferred height changes with settlement status and queue length, so a panel
			// that is already expanded can still need to grow or shrink.
			float preferredHeight = GetPreferredHeight(Snapshots.SettlementCursorSnapshot.PresentationData);
			bool isAtPreferredHeight = Mathf.Approximately(expandHeightAnimationItem.Max, preferredHeight);
			if ((expand && currentExpandState == UIExpandState.Expanded) & isAtPreferredHeight)
			{
				return;
			}
			if (expand)
			{
				if (!isAtPreferredHeight)
				{
					// When the panel is already expanded, the animation starts from the current
					// height instead of 0, so a resize (for example, a queue that gains its first
					// pending item) does not snap to zero first.
					expandHeightAnimationItem.Min = ((currentExpandState == UIExpandState.Expanded) ? constructionGroupShowable.UITransform.Height : 0f);
					expandHeightAnimationItem.Max = preferredHeight;
				}
			}
			else
			{
				// Only Min is reset on collapse; Max keeps the expanded height, so the reversed
				// animation runs from there down to 0.
				expandHeightAnimationItem.Min = 0f;
			}
			// An instant change sets the final state and the animator ratio at once; otherwise the
			// state stays transitional until the animator reports that it has stopped.
			if (instant)
			{
				currentExpandState = (expand ? UIExpandState.Expanded : UIExpandState.Collapsed);
				expandAnimator.ResetAtRatio(expand ? 1f : 0f);
				constructionGroupShowable.UpdateVisibility(expand, instant: true);
				RefreshExpandToggle();
			}
			else
			{
				currentExpandState = (expand ? UIExpandState.Expanding : UIExpandState.Collapsing);
				constructionGroupShowable.UpdateVisibility(expand, instant: false);
				expandAnimator.IsReversed = !expand;
				// A running animation is not restarted; flipping IsReversed makes it turn around
				// from its current point.
				if (!expandAnimator.InProgress)
				{
					expandAnimator.Play();
				}
				RefreshExpandToggle();
			}
		}

		public void StartDrag(IDraggedItem draggedItem)
		{
			// Stops the mouse wheel from scrolling the list while a row is being dragged;
			// ResetDragValues turns scrolling back on.
			constructionQueueItemsScrollView.IgnoreMouseScrollEvent = true;
			dragDropWindow.StartDragDrop(this, draggedItem, dragDropTargets);
		}

		/// <summary>
		/// Records the dragged row's origin index and disables the table layout, so rows can be
		/// moved by setting X directly. It copies the row transforms into the preview list and
		/// shows the ghost at the dragged row's X. If the row is not found, it logs the error and
		/// returns with the table still enabled.
		/// </summary>
		void IDragDropTarget.OnDragDropStarted(ref DragDropWindow.Data data)
		{
			draggedItem = dragDropWindow.DraggedItem;
			UITransform itemUITransform = draggedItem.ItemUITransform;
			draggedItemOriginIndex = constructionQueueItemsTable.UITransform.Children.IndexOf(itemUITransform);
			draggedItemVirtualIndex = draggedItemOriginIndex;
			if (draggedItemOriginIndex < 0)
			{
				Diagnostics.LogError("Could not find the dragged ConstructionQueueItem amongst the ConstructionQueueItems.");
				return;
			}
			constructionQueueItemsTable.enabled = false;
			int i = 0;
			for (int count = constructionQueueItems.Count; i < count; i++)
			{
				dragConstructionQueueItems.Add(constructionQueueItems[i].UITransform);
			}
			draggedConstructionQueueItemGhost.transform.SetParent(ConstructionQueueItemsTable.transform);
			draggedConstructionQueueItemGhost.X = draggedItem.ItemUITransform.X;
			draggedConstructionQueueItemGhost.VisibleSelf = true;
		}

		void IDragDropTarget.OnDragDropUpdated(ref DragDropWindow.Data data)
		{
			if (data.HoveredTarget == null)
			{
				return;
			}
			// While the current construction item is hovered, the dragged transform is taken out
			// of the preview so the other rows close the gap; the -1 index records that it is out.
			if (data.HoveredTarget is SettlementScreen_CurrentConstructionItem)
			{
				if (draggedItemVirtualIndex >= 0)
				{
					dragConstructionQueueItems.RemoveAt(draggedItemVirtualIndex);
					RefreshConstructionQueueItemsAndGhostPosition();
					draggedItemVirtualIndex = -1;
				}
				return;
			}
			UITransform itemUITransform = dragDropWindow.DraggedItem.ItemUITransform;
			// Slot from the dragged row's centre; for example, width 100 and X 160 gives
			// floor((160 + 50) / 100) = 2. Margin and spacing do not enter this calculation.
			int targetIndex = Mathf.FloorToInt((itemUITransform.X + itemUITransform.Width / 2f) / itemUITransform.Width);
			if (draggedItemVirtualIndex != targetIndex)
			{
				// A transform already in the list can move up to Count - 1; one that is out of the
				// list can also be appended at Count. For example, with 4 remaining entries, a
				// slot of 7 clamps to 4 and is added at the end.
				int lastValidIndex = ((draggedItemVirtualIndex >= 0) ? (dragConstructionQueueItems.Count - 1) : dragConstructionQueueItems.Count);
				targetIndex = Mathf.Clamp(targetIndex, 0, lastValidIndex);
				if (draggedItemVirtualIndex < 0)
				{
					if (targetIndex > dragConstructionQueueItems.Count - 1)
					{
						dragConstructionQueueItems.Add(itemUITransform);
					}
					else
					{
						dragConstructionQueueItems.Insert(targetIndex, itemUITransform);
					}
				}
				else
				{
					dragConstructionQueueItems.RemoveAt(draggedItemVirtualIndex);
					dragConstructionQueueItems.Insert(targetIndex, itemUITransform);
				}
				RefreshConstructionQueueItemsAndGhostPosition();
				draggedItemVirtualIndex = targetIndex;
			}
		}

		/// <summary>
		/// Drop cleanup is done in the IDragDropClient callbacks, so these target callbacks have
		/// nothing to do.
		/// </summary>
		void IDragDropTarget.OnDragDropCancelled(ref DragDropWindow.Data data)
		{
		}

		void IDragDropTarget.OnDragDropCompleted(ref DragDropWindow.Data data)
		{
		}

		void IDragDropClient.OnDragDropUpdated(ref DragDropWindow.Data data)
		{
		}

		/// <summary>
		/// Restores the rows and scrolling and marks the panel dirty so the next Refresh, which is
		/// skipped during a drag, rebuilds the layout.
		/// </summary>
		void IDragDropClient.OnDragDropCancelled(ref DragDropWindow.Data data)
		{
			ResetDragValues();
			Dirtyfy();
		}

		void IDragDropClient.OnDragDropCompleted(ref DragDropWindow.Data data)
		{
			// A drop on no target is treated like a cancel.
			if (!(data.HoveredTarget is IDragDropTarget hoveredTarget))
			{
				ResetDragValues();
				Dirtyfy();
			}
			else if (hoveredTarget is SettlementScreen_CurrentConstructionItem)
			{
				// Row indices are offset by one because construction index 0 is the current
				// construction, which has no row. For example, the third row (origin 2) becomes a
				// move from construction index 3 to 0.
				OnQueuedConstructionMoved(draggedItemOriginIndex + 1, 0);
				ResetDragValues();
			}
			else
			{
				if ((object)(hoveredTarget as SettlementScreen_ConstructionQueuePanel) != this)
				{
					return;
				}
				constructionQueueItemsTable.enabled = false;
				// Rows were placed by X during the drag, so sorting by left edge and rewriting
				// sibling order makes the table order match the preview before layout is turned
				// back on.
				constructionQueueItems.Sort((SettlementScreen_ConstructionQueueItem left, SettlementScreen_ConstructionQueueItem right) => left.UITransform.Left.CompareTo(right.UITransform.Left));
				int i = 0;
				for (int count = constructionQueueItems.Count; i < count; i++)
				{
					constructionQueueItems[i].transform.SetSiblingIndex(i);
				}
				constructionQueueItemsTable.enabled = true;
				int siblingIndex = draggedItem.ItemUITransform.transform.GetSiblingIndex();
				if (siblingIndex != draggedItemOriginIndex)
				{
					// For example, dragging the first row into the third slot posts a move from
					// construction index 1 to 3.
					OnQueuedConstructionMoved(draggedItemOriginIndex + 1, siblingIndex + 1);
					ResetDragValues();
				}
				else
				{
					// No order is posted when the position did not change; marking the panel dirty
					// restores the normal layout.
					ResetDragValues();
					Dirtyfy();
				}
			}
		}

		/// <summary>
		/// Registers the current construction item and then this panel as drop targets, and
		/// reserves 6 rows in the pool up front. The input-type subscription is skipped when that
		/// service is absent.
		/// </summary>
		void ISettlementScreenPanel.PostLoad(ISettlementScreen settlementScreen)
		{
			detectInputTypeService = Services.GetService<IDetectInputTypeService>();
			detectInputTypeService?.Subscribe(InputTypeChanged);
			this.settlementScreen = settlementScreen;
			mouseCursorService = Services.GetService<IMouseCursorService>();
			dragDropWindow = WindowsUtils.GetWindow<DragDropWindow>();
			dragDropTargets.Add(currentConstructionItem);
			dragDropTargets.Add(this);
			constructionQueueItemsPool.Load(constructionQueueItemsTable.UITransform, constructionQueueItemPrefab, LoadConstructionQueueItem, UnloadConstructionQueueItem);
			constructionQueueItemsPool.ReserveItems(6);
			expandAnimator.InProgressChange += ExpandAnimator_InProgressChange;
			// Expand reads and writes this item, so Expand must not be called before this line has
			// run.
			expandHeightAnimationItem = expandAnimator.FindItem<float>(ItemIdentifiers.Height);
			dequeueItems.UITransform.VisibleSelf = false;
		}

		void ISettlementScreenPanel.PreUnload()
		{
			settlementScreen = null;
			dragDropWindow = null;
			// Rows are released before the pool is unloaded so that they go back into the pool
			// first.
			ReleaseConstructionQueueItems();
			constructionQueueItemsPool.Unload();
			mouseCursorService = null;
			expandAnimator.InProgressChange -= ExpandAnimator_InProgressChange;
			expandHeightAnimationItem = null;
			detectInputTypeService?.Unsubscribe(InputTypeChanged);
			detectInputTypeService = null;
		}

		void ISettlementScreenPanel.OnPresentationStarted()
		{
		}

		void ISettlementScreenPanel.OnPresentationShuttingDown()
		{
		}

		/// <summary>
		/// Shown only for a settlement of the local empire that is not encamped and whose city is
		/// not flagged as under construction.
		/// </summary>
		bool ISettlementScreenPanel.ShouldBeShown(SettlementCursorSnapshot.Data settlementData)
		{
			if (settlementData.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
			{
				return false;
			}
			if (settlementData.SettlementStatus == SettlementStatuses.Encamped)
			{
				return false;
			}
			if (settlementData.CityFlags.HasFlag(CityFlags.UnderConstruction))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Expands or collapses instantly if the selected settlement or its status changed, then
		/// binds the first CurrentConstructionInfos entry and the last construction when they
		/// exist.
		/// </summary>
		void ISettlementScreenPanel.Bind(SettlementCursorSnapshot.Data settlementData)
		{
			RefreshConstructionQueueVisibility(settlementData, instant: true);
			if ((settlementData.CurrentConstructionInfos?.Length ?? 0) > 0)
			{
				ref ConstructionInfo constructionInfo = ref settlementData.CurrentConstructionInfos[0];
				currentConstructionItem.Bind(ref constructionInfo);
			}
			if (!StaticString.IsNullOrEmpty(settlementData.LastConstructionInfo.ConstructionDefinitionName))
			{
				lastConstructionItem.Bind(ref settlementData.LastConstructionInfo);
			}
		}

		void ISettlementScreenPanel.Unbind()
		{
			// A running drag is cancelled first so that its state does not point at rows about to
			// be released.
			if (dragDropWindow.IsDragDropInProgress)
			{
				WindowsUtils.GetWindow<DragDropWindow>().CancelDragDrop();
			}
			ReleaseConstructionQueueItems();
			lastConstructionItem.Unbind();
			currentConstructionItem.Unbind();
			// The dequeue overlay may be parented under a queue row, so it is moved back to its
			// anchor before the rows are reused.
			if (dequeueItems.VisibleSelf)
			{
				dequeueItems.UITransform.VisibleSelf = false;
				dequeueItems.transform.SetParent(dequeueItemAnchor.transform);
			}
		}

		void ISettlementScreenPanel.UpdateVisibility(bool visibility, bool instant)
		{
			base.UpdateVisibility(visibility, instant);
		}

		void ISettlementScreenPanel.Dirtyfy()
		{
			base.Dirtyfy();
		}

		protected override void Load()
		{
			// Child controls are loaded before base.Load, and their handlers are attached
			// afterwards.
			expandToggle.LoadIfNecessary();
			zoomToLastConstructionButton.LoadIfNecessary();
			base.Load();
			expandToggle.Switch += ExpandToggle_Switch;
			zoomToLastConstructionButton.LeftClick += ZoomToLastConstructionButton_LeftClick;
		}

		protected override void Unload()
		{
			expandToggle.Switch -= ExpandToggle_Switch;
			zoomToLastConstructionButton.LeftClick -= ZoomToLastConstructionButton_LeftClick;
			base.Unload();
		}

		protected override void Refresh()
		{
			// Skipped during a drag so a rebuild cannot overwrite the positions set while
			// dragging.
			if (dragDropWindow.IsDragDropInProgress)
			{
				return;
			}
			base.Refresh();
			SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
			int constructionCount = presentationData.CurrentConstructionInfos.Length;
			bool hasConstruction = constructionCount > 0;
			RefreshStampTags(hasConstruction);
			title.Text = Utils.TextUtils.Localize("%SettlementScreenSettlementConstructionQueueHeaderTitle", (float)constructionCount);
			bool hasResourceStock = presentationData.MaximumConstructionQueueResourceStock > FixedPoint.Zero;
			resourceStockLabel.UITransform.VisibleSelf = hasResourceStock;
			if (hasResourceStock)
			{
				resourceStockLabel.Text = Utils.TextUtils.Localize("%SettlementScreenConstructionQueueResourceStockFormat", Utils.FormatUtils.FormatAmount(presentationData.RemainingConstructionQueueResourceStock));
			}
			// The header, tags and resource stock are updated even when collapsed; the content
			// below is refreshed only while expanding or expanded.
			if (currentExpandState == UIExpandState.Collapsing || currentExpandState == UIExpandState.Collapsed)
			{
				return;
			}
			bool showQueue = hasConstruction;
			currentConstructionItem.UITransform.VisibleSelf = hasConstruction;
			if (hasConstruction)
			{
				// The queue row appears only in Production status with at least two constructions,
				// the first being the current one. With one construction, only the current item
				// shows, plus the no-pending group in Production.
				showQueue &= presentationData.SettlementStatus == SettlementStatuses.Production && constructionCount > 1;
				ref ConstructionInfo currentConstructionInfo = ref presentationData.CurrentConstructionInfos[0];
				if (!currentConstructionItem.IsBoundTo(in currentConstructionInfo.ConstructibleDefinitionName))
				{
					currentConstructionItem.Unbind();
					currentConstructionItem.Bind(ref currentConstructionInfo);
				}
				currentConstructionItem.Refresh(ref currentConstructionInfo);
				if (showQueue)
				{
					RefreshConstructionQueueItems(presentationData);
				}
			}
			else
			{
				ref LastConstructionInfo lastConstructionInfo = ref presentationData.LastConstructionInfo;
				bool hasLastConstruction = !StaticString.IsNullOrEmpty(lastConstructionInfo.ConstructionDefinitionName);
				lastConstructionGroup.UITransform.VisibleSelf = hasLastConstruction;
				if (hasLastConstruction)
				{
					if (!lastConstructionItem.IsBoundTo(in lastConstructionInfo.ConstructionDefinitionName))
					{
						lastConstructionItem.Unbind();
						lastConstructionItem.Bind(ref lastConstructionInfo);
					}
					WorldPosition worldPosition = new WorldPosition(lastConstructionInfo.TileIndex);
					// The zoom button is shown only when the last construction's tile is a valid
					// position and is currently visible.
					zoomToLastConstructionButton.UITransform.VisibleSelf = worldPosition.IsWorldPositionValid() && Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileVisible(worldPosition);
				}
			}
			noConstructionShowable.UpdateVisibility(!hasConstruction, instant: false);
			constructionQueueItemsGroup.VisibleSelf = showQueue;
			bool showNoPendingConstruction = !showQueue && presentationData.SettlementStatus == SettlementStatuses.Production;
			noPendingConstructionGroup.VisibleSelf = showNoPendingConstruction;
			bool activateDragDropMovementByClick = SettingUtils.ActivateDragDropMovementByClick;
			// The click-to-dequeue toggle is offered only while the click-to-move setting is on,
			// and it is switched off if that setting is off.
			if (IsClickToDequeueActivated && !activateDragDropMovementByClick)
			{
				clickToDequeueToggle.State = false;
			}
			clickToDequeueToggleGroup.VisibleSelf = activateDragDropMovementByClick;
			// Runs last and may start an expand or collapse animation when the settlement or its
			// status changed.
			RefreshConstructionQueueVisibility(presentationData);
		}

		/// <summary>
		/// Compares the data with the screen's last-selected record; this method does not update
		/// that record. A change expands the panel unless the settlement is encamped.
		/// </summary>
		private void RefreshConstructionQueueVisibility(SettlementCursorSnapshot.Data settlementData, bool instant = false)
		{
			ref SettlementScreen.LastSelectedSettlementInfo lastSelectedSettlementInfo = ref settlementScreen.LastSelectedSettlementInfo;
			if (lastSelectedSettlementInfo.LastSelectedSettlementGUID != settlementData.SettlementGUID || lastSelectedSettlementInfo.LastSettlementStatus != settlementData.SettlementStatus)
			{
				bool expand = settlementData.SettlementStatus != SettlementStatuses.Encamped;
				Expand(expand, instant);
			}
		}

		private void RefreshStampTags(bool anyConstructionInQueue)
		{
			StampUtils.RefreshTagsIfLoaded(ref Stamp, anyConstructionInQueue ? HelpLayerTags.OngoingConstructionTag : HelpLayerTags.NoOngoingConstructionTag);
		}

		/// <summary>
		/// A change of input type switches click-to-dequeue off, but only while the panel is
		/// visible.
		/// </summary>
		private void InputTypeChanged(InputType inputType)
		{
			if (base.TransformVisibleGlobally)
			{
				clickToDequeueToggle.State = false;
				bool activateDragDropMovementByClick = SettingUtils.ActivateDragDropMovementByClick;
				clickToDequeueToggleGroup.VisibleSelf = activateDragDropMovementByClick;
			}
		}

		/// <summary>
		/// Moves the ghost back under the scroll view, turns the table layout and scrolling back
		/// on, and clears the indices. The draggable cursor key is kept if the pointer is still
		/// over a row.
		/// </summary>
		private void ResetDragValues()
		{
			dragConstructionQueueItems.Clear();
			draggedConstructionQueueItemGhost.transform.SetParent(constructionQueueItemsScrollView.transform);
			draggedConstructionQueueItemGhost.VisibleSelf = false;
			constructionQueueItemsTable.enabled = true;
			constructionQueueItemsScrollView.IgnoreMouseScrollEvent = false;
			draggedItemOriginIndex = -1;
			draggedItemVirtualIndex = -1;
			draggedItem = null;
			if (GetHoveredConstructionQueueItem() == null)
			{
				mouseCursorService?.RemoveKey(MouseCursor.Keys.DraggableUIElementHovered);
			}
		}

		private void RefreshConstructionQueueItemsAndGhostPosition()
		{
			UITransform itemUITransform = draggedItem.ItemUITransform;
			float margin = ConstructionQueueItemsTable.Margin;
			float spacing = ConstructionQueueItemsTable.Spacing;
			float itemWidth = itemUITransform.Width;
			bool isGhostPlaced = false;
			int i = 0;
			for (int count = dragConstructionQueueItems.Count; i < count; i++)
			{
				// Slot x = margin + i * (spacing + width); for example, margin 4, spacing 2 and
				// width 100 put slot 2 at 208. The dragged transform itself is not moved, so the
				// ghost marks its slot, and the ghost is hidden when the transform is out of the
				// list.
				float x = margin + spacing * (float)i + itemWidth * (float)i;
				if (dragConstructionQueueItems[i] == itemUITransform)
				{
					draggedConstructionQueueItemGhost.X = x;
					isGhostPlaced = true;
				}
				else
				{
					dragConstructionQueueItems[i].X = x;
				}
			}
			draggedConstructionQueueItemGhost.VisibleSelf = isGhostPlaced;
		}

		private SettlementScreen_ConstructionQueueItem GetHoveredConstructionQueueItem()
		{
			Vector2 mousePosition = InputUtils.GetUIGlobalMousePosition();
			UITransform dequeueToggleTransform = clickToDequeueToggle.UITransform;
			// Returns null over the dequeue toggle so that the toggle is not taken for a row
			// underneath it; null entries are skipped.
			if (dequeueToggleTransform.VisibleGlobally && dequeueToggleTransform.Contains(mousePosition))
			{
				return null;
			}
			int i = 0;
			for (int count = constructionQueueItems.Count; i < count; i++)
			{
				if (constructionQueueItems[i] != null)
				{
					UITransform itemTransform = constructionQueueItems[i].UITransform;
					if (itemTransform.VisibleGlobally && itemTransform.Contains(mousePosition))
					{
						return constructionQueueItems[i];
					}
				}
			}
			return null;
		}

		private void RefreshExpandToggle()
		{
			// The transitional states count as their target state, so the toggle flips as soon as
			// the animation starts.
			bool isExpanded = currentExpandState == UIExpandState.Expanding || currentExpandState == UIExpandState.Expanded;
			expandToggleTooltip.Message = (isExpanded ? "%SettlementScreenConstructionQueueReduceTitle" : "%SettlementScreenConstructionQueueExpandTitle");
			expandToggle.State = isExpanded;
		}

		private float GetPreferredHeight(SettlementCursorSnapshot.Data settlementData)
		{
			// The preferred height is the bottom of the lowest group that will be visible: the
			// queue in Production with two or more constructions, the no-pending group in
			// Production otherwise, and the current slot in any other status.
			if (settlementData.SettlementStatus.HasFlag(SettlementStatuses.Production))
			{
				if ((settlementData.CurrentConstructionInfos?.Length ?? 0) > 1)
				{
					return constructionQueueItemsGroup.Y + constructionQueueItemsGroup.Height;
				}
				return noPendingConstructionGroup.Y + noPendingConstructionGroup.Height;
			}
			return currentConstructionSlot.Y + currentConstructionSlot.Height;
		}

		private void OnQueuedConstructionMoved(int previousPosition, int newPosition)
		{
			// The indices are positions in CurrentConstructionInfos, where 0 is the construction
			// in progress.
			SandboxManager.PostOrder(new OrderMoveConstructionInConstructionQueue
			{
				SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
				FromConstructionIndex = previousPosition,
				ToConstructionIndex = newPosition
			});
		}

		/// <summary>
		/// Reconciles the rows with the data. Index 0 and entries that are unallocated or not in
		/// the queue are skipped. A matching row is searched from insertIndex on, its old slot is
		/// nulled and it is reinserted at insertIndex; a new row comes from the pool otherwise. For
		/// example, rows [A,B,C] with data [cur,B,C] give [B,C,A,null,null], and the tail release
		/// leaves [B,C].
		/// </summary>
		private void RefreshConstructionQueueItems(SettlementCursorSnapshot.Data settlementData)
		{
			constructionQueueItemsTable.enabled = false;
			int count = constructionQueueItems.Count;
			int insertIndex = 0;
			bool needsSiblingRefresh = false;
			int constructionCount = settlementData.CurrentConstructionInfos?.Length ?? 0;
			for (int i = 0; i < constructionCount; i++)
			{
				if (i == 0)
				{
					continue;
				}
				ref ConstructionInfo constructionInfo = ref settlementData.CurrentConstructionInfos[i];
				if (!constructionInfo.IsAllocated || !constructionInfo.IsInQueue)
				{
					continue;
				}
				SettlementScreen_ConstructionQueueItem queueItem = null;
				// Searching from insertIndex skips rows already claimed, so two entries with the
				// same definition name each get their own row.
				int existingItemIndex = IndexOfConstructionQueueItem(constructionInfo.ConstructibleDefinitionName, insertIndex);
				if (existingItemIndex >= 0)
				{
					queueItem = constructionQueueItems[existingItemIndex];
					constructionQueueItems[existingItemIndex] = null;
					queueItem.Refresh(ref constructionInfo, i);
				}
				else
				{
					queueItem = constructionQueueItemsPool.GetOrCreateItem();
					queueItem.Bind(ref constructionInfo, this);
					queueItem.Refresh(ref constructionInfo, i);
					queueItem.UITransform.VisibleSelf = true;
					needsSiblingRefresh = true;
				}
				queueItem.UITransform.Y = 0f;
				constructionQueueItems.Insert(insertIndex++, queueItem);
			}
			ReleaseConstructionQueueItems(insertIndex);
			int itemCount = constructionQueueItems.Count;
			// A change in count also triggers the sibling rewrite.
			needsSiblingRefresh |= count != itemCount;
			if (needsSiblingRefresh)
			{
				for (int j = 0; j < itemCount; j++)
				{
					constructionQueueItems[j].transform.SetSiblingIndex(j);
				}
			}
			constructionQueueItemsTable.enabled = true;
		}

		private int IndexOfConstructionQueueItem(StaticString constructibleDefinitionName, int startingIndex = 0)
		{
			int count = constructionQueueItems.Count;
			// Null slots left by claimed rows are skipped.
			for (int i = startingIndex; i < count; i++)
			{
				SettlementScreen_ConstructionQueueItem queueItem = constructionQueueItems[i];
				if (queueItem != null && queueItem.IsBoundTo(in constructibleDefinitionName))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Hides, unbinds and returns to the pool every row from startingIndex on, and removes that
		/// range from the list including its null slots. If the hovered row is released, the cursor
		/// key and the hover field are cleared.
		/// </summary>
		private void ReleaseConstructionQueueItems(int startingIndex = 0)
		{
			int count = constructionQueueItems.Count;
			for (int i = startingIndex; i < count; i++)
			{
				SettlementScreen_ConstructionQueueItem queueItem = constructionQueueItems[i];
				if (queueItem != null)
				{
					if (queueItem == hoveredConstructionQueueItem)
					{
						mouseCursorService?.RemoveKey(MouseCursor.Keys.DraggableUIElementHovered);
						hoveredConstructionQueueItem = null;
					}
					queueItem.UITransform.VisibleSelf = false;
					queueItem.Unbind();
					constructionQueueItemsPool.ReleaseItem(queueItem);
				}
			}
			constructionQueueItems.RemoveRange(startingIndex, count - startingIndex);
		}

		/// <summary>
		/// New rows start hidden until RefreshConstructionQueueItems binds them, and their tooltips
		/// are anchored to this panel.
		/// </summary>
		private void LoadConstructionQueueItem(SettlementScreen_ConstructionQueueItem constructionQueueItem)
		{
			constructionQueueItem.LoadIfNecessary();
			constructionQueueItem.SetTooltipAnchor(UITransform);
			constructionQueueItem.MouseEnter += ConstructionQueueItem_MouseEnter;
			constructionQueueItem.MouseLeave += ConstructionQueueItem_MouseLeave;
			constructionQueueItem.UITransform.VisibleSelf = false;
		}

		private void UnloadConstructionQueueItem(SettlementScreen_ConstructionQueueItem constructionQueueItem)
		{
			constructionQueueItem.MouseEnter -= ConstructionQueueItem_MouseEnter;
			constructionQueueItem.MouseLeave -= ConstructionQueueItem_MouseLeave;
		}

		private void ExpandToggle_Switch(IUIToggle toggle, bool state)
		{
			Expand(state);
			if (state)
			{
				// Refreshes at once on expand so the content is already in place while the
				// animation runs.
				RefreshNow();
			}
		}

		private void ZoomToLastConstructionButton_LeftClick(IUIButton button)
		{
			WorldPosition worldPosition = new WorldPosition(Snapshots.SettlementCursorSnapshot.PresentationData.LastConstructionInfo.TileIndex);
			if (worldPosition.IsWorldPositionValid())
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition);
			}
		}

		/// <summary>
		/// Ignored during a drag. The cursor key is added only if it is not already set, and with
		/// click-to-dequeue on, the dequeue overlay is moved onto the hovered row.
		/// </summary>
		private void ConstructionQueueItem_MouseEnter(SettlementScreen_ConstructionQueueItem constructionQueueItem, Vector2 mousePosition)
		{
			if (!dragDropWindow.IsDragDropInProgress)
			{
				if (mouseCursorService?.HasKey(MouseCursor.Keys.DraggableUIElementHovered) == false)
				{
					mouseCursorService?.AddKey(MouseCursor.Keys.DraggableUIElementHovered);
				}
				if (clickToDequeueToggle.State)
				{
					dequeueItems.transform.SetParent(constructionQueueItem.transform);
					dequeueItems.VisibleSelf = true;
				}
				hoveredConstructionQueueItem = constructionQueueItem;
			}
		}

		private void ConstructionQueueItem_MouseLeave(SettlementScreen_ConstructionQueueItem constructionQueueItem, Vector2 mousePosition)
		{
			if (dragDropWindow.IsDragDropInProgress)
			{
				return;
			}
			SettlementScreen_ConstructionQueueItem hoveredConstructionQueueItem = GetHoveredConstructionQueueItem();
			// A leave event is ignored when the pointer is still over a row that differs from
			// either the tracked row or the row being left. For example, when moving from A to B
			// with B's enter fired first, A's leave finds B tracked and hovered and returns.
			if (hoveredConstructionQueueItem != null && (this.hoveredConstructionQueueItem != hoveredConstructionQueueItem || constructionQueueItem != hoveredConstructionQueueItem))
			{
				return;
			}
			mouseCursorService?.RemoveKey(MouseCursor.Keys.DraggableUIElementHovered);
			if (dequeueItems.VisibleSelf)
			{
				dequeueItems.UITransform.VisibleSelf = false;
				dequeueItems.transform.SetParent(dequeueItemAnchor.transform);
			}
			this.hoveredConstructionQueueItem = null;
		}

		private void ExpandAnimator_InProgressChange(UIAnimatorComponent source, bool inProgress)
		{
			// Only the end of an animation sets the final state, taken from the direction it ran.
			if (!inProgress)
			{
				currentExpandState = ((!source.IsReversed) ? UIExpandState.Expanded : UIExpandState.Collapsed);
			}
		}
	}
}
