/*
 * Shows one battle participant as a header (name, combat strength, upkeep, unit count) above a
 * table of unit items for its living units, and lets the local player drag those items to reorder
 * them. Load and Unload wire the child controls and the item pool, PostLoad and PreUnload attach
 * services and scroll-view events, and Bind fills the header and calls Refresh, which rebuilds the
 * items from the stored ParticipantInfo. A drag starts in StartDrag with this component as both
 * client and only target. The target callbacks keep a working order and place items by hand while
 * the table layout is off, and the client callbacks either commit the move as an
 * OrderBattleChangeReserveUnitOrder or fall back to a Refresh. Refresh does nothing while a drag
 * is in progress, so each drag path clears that flag before refreshing.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Framework;
using Cyrotor.Framework.Presentation;
using Cyrotor.Graphics.Profiling;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using static Cyrotor.Mercury.UI.Helpers.GameUtils;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Animations;
using Cyrotor.UI.Animations.Scene;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Styles;
using Cyrotor.UI.Tweens;
using Cyrotor.UI.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// One UI element that acts both as the drag client that starts unit drags and as the drop
	/// target they land on.
	/// </summary>
	public class BattleArmyScreen_ParticipantItem : UIComponent, IDragDropClient, IDragDropTarget
	{
		/// <summary>
		/// RefreshUnitItem makes an item non-interactive when the deploy failure flags share any
		/// bit with this mask, so only these two reasons lock dragging.
		/// </summary>
		private static readonly UIBattleActionsFailureFlags Disable = UIBattleActionsFailureFlags.HasNotEnoughResource | UIBattleActionsFailureFlags.OutsideOfBattleEnd;

		[Header("Header")]
		[SerializeField]
		private UITable1D headerLayout;

		[SerializeField]
		private UILabel participantTitleLabel;

		[SerializeField]
		private MilitarySingleStatItem combatStrengthSingleStatItem;

		[SerializeField]
		private MilitarySingleStatItem upkeepStatItem;

		[SerializeField]
		private UIAbstractImage numberOfUnitsIcon;

		[SerializeField]
		private UILabel numberOfUnitsLabel;

		[SerializeField]
		private UITooltip numberOfUnitsTooltip;

		[SerializeField]
		private UIButton centerCameraToButton;

		[SerializeField]
		private UITooltip centerCameraToButtonTooltip;

		[SerializeField]
		private UIToggle expandToggle;

		[SerializeField]
		private UITooltip expandToggleTooltip;

		/// <summary>
		/// Built once and refilled in Bind; it serves as both target and data for the unit-count
		/// tooltip.
		/// </summary>
		[NonSerialized]
		private TitleAndDescription numberOfUnitsTooltipTarget = new TitleAndDescription();

		[Header("UnitsScrollView")]
		[SerializeField]
		private UIShowable unitsScrollviewShowable;

		[SerializeField]
		private PrefabReference unitItemPrefab;

		[SerializeField]
		private UITable2D unitItemsTable;

		[SerializeField]
		private UITransform draggedUnitItemGhost;

		[Header("Others")]
		[SerializeField]
		private UIShowable firstSlotOrnamentShowable;

		[SerializeField]
		private StyleAdditionalTagListeners styleAdditionalTagListeners;

		[SerializeField]
		private UIAnimatorComponent showUnitsAnimatorComponent;

		[SerializeField]
		private UIAnimatorComponent hideUnitsAnimatorComponent;

		/// <summary>
		/// Copy of the last participant data given to Bind or Refresh; the drag-cancel paths
		/// refresh from it.
		/// </summary>
		private ParticipantInfo participantInfo = default(ParticipantInfo);

		/// <summary>
		/// Unbind resets this to Zero, and Refresh runs only while IsValid holds.
		/// </summary>
		private SimulationEntityGUID battleGUID = SimulationEntityGUID.Zero;

		/// <summary>
		/// Living units kept by FillBattleReportUnitInfos, in the same order as currentUnitItems
		/// after a refresh, so an item index also indexes this list.
		/// </summary>
		private ListOfStruct<BattleReportUnitInfo> workingBattleReportUnitInfos = new ListOfStruct<BattleReportUnitInfo>();

		/// <summary>
		/// After a refresh this holds one item per working info, in table child order. During
		/// reconciliation it briefly holds null entries for items already moved.
		/// </summary>
		private List<UnitItem_DragArea> currentUnitItems = new List<UnitItem_DragArea>();

		private Pool<UnitItem_DragArea> unitItemsPool = default(Pool<UnitItem_DragArea>);

		private ComparersUtils.BattleReportUnitInfoComparer battleReportUnitInfoComparer = new ComparersUtils.BattleReportUnitInfoComparer();

		private IBattleArmyScreen battleArmyScreen;

		private IReinforcementPanel reinforcementPanel;

		/// <summary>
		/// After PostLoad this holds only this component, and it is handed to the drag window as
		/// the list of drop targets.
		/// </summary>
		private List<IDragDropTarget> dragDropTargets = new List<IDragDropTarget>();

		private UnitItem_DragArea hoveredItem;

		private UnitItem_DragArea draggedItem;

		/// <summary>
		/// Table child index of the dragged item when the drag began; -1 when no drag is active.
		/// </summary>
		private int draggedItemOriginIndex = -1;

		/// <summary>
		/// Slot the dragged item currently occupies in draggedUnitItems while hovering; -1 when
		/// idle.
		/// </summary>
		private int draggedItemVirtualIndex = -1;

		/// <summary>
		/// Working order of item transforms during a drag, rearranged on hover and written to the
		/// hierarchy only on a successful drop.
		/// </summary>
		private List<UITransform> draggedUnitItems = new List<UITransform>();

		/// <summary>
		/// While set, Refresh is skipped and hovering items does not change the cursor.
		/// </summary>
		private bool isDragDropInProgress;

		private IMouseCursorService mouseCursorService;

		private DragDropWindow dragDropWindow;

		public UITransform ItemUITransform => UITransform;

		public void StartDrag(IDraggedItem draggedItem)
		{
			dragDropWindow.StartDragDrop(this, draggedItem, dragDropTargets);
		}

		/// <summary>
		/// Runs when the drag begins and records where the dragged item started. It then snapshots
		/// the current item order and shows the ghost in the item's slot.
		/// </summary>
		void IDragDropTarget.OnDragDropStarted(ref DragDropWindow.Data data)
		{
			isDragDropInProgress = true;
			draggedItem = dragDropWindow.DraggedItem as UnitItem_DragArea;
			draggedItem.Appendix<UnitItemAppendix_DeployUnit>()?.DragStarted();
			UITransform itemUITransform = draggedItem.UITransform;
			// Works only because RefreshUnitItemsAndStyle gives each item the sibling index
			// matching its position in currentUnitItems.
			draggedItemOriginIndex = unitItemsTable.UITransform.Children.IndexOf(itemUITransform);
			if (draggedItemOriginIndex < 0)
			{
				Diagnostics.LogError("Could not find the dragged UnitItem_DragArea among the CurrentUnitItems.");
				return;
			}
			draggedItemVirtualIndex = draggedItemOriginIndex;
			// Turns off the table layout so it does not rearrange children while
			// RefreshUnitItemsAndGhostPosition places them by hand; ResetDragValues turns it back
			// on.
			unitItemsTable.enabled = false;
			int i = 0;
			for (int count = currentUnitItems.Count; i < count; i++)
			{
				draggedUnitItems.Add(currentUnitItems[i].UITransform);
			}
			// The ghost is placed under the table so its X and Y share the items' coordinate
			// space; ResetDragValues puts it back under the scroll view.
			draggedUnitItemGhost.transform.SetParent(unitItemsTable.transform);
			draggedUnitItemGhost.X = draggedItem.UITransform.X;
			draggedUnitItemGhost.Y = draggedItem.UITransform.Y;
			draggedUnitItemGhost.VisibleSelf = true;
		}

		/// <summary>
		/// Maps the dragged item's center to a grid slot and, when the slot changes, moves the item
		/// there in the working order and relays out the grid.
		/// </summary>
		void IDragDropTarget.OnDragDropUpdated(ref DragDropWindow.Data data)
		{
			IDragDropTarget hoveredTarget = data.HoveredTarget;
			if (hoveredTarget == null)
			{
				return;
			}
			int rowCount = currentUnitItems.Count / unitItemsTable.FixedLinesCount;
			if (currentUnitItems.Count % unitItemsTable.FixedLinesCount > 0)
			{
				rowCount++;
			}
			UITransform itemUITransform = dragDropWindow.DraggedItem.ItemUITransform;
			float centerX = itemUITransform.X + itemUITransform.Width / 2f;
			float centerY = itemUITransform.Y + itemUITransform.Height / 2f;
			// For example, with 4 columns, item size 100x80 and the center at (250, 120): column
			// is 2, row is 1, and the target index is 2 + 4*1 = 6.
			int column = Mathf.Clamp(Mathf.FloorToInt(centerX / itemUITransform.Width), 0, unitItemsTable.FixedLinesCount);
			int row = Mathf.FloorToInt(centerY / itemUITransform.Height);
			int targetIndex = column % unitItemsTable.FixedLinesCount + unitItemsTable.FixedLinesCount * row;
			if (draggedItemVirtualIndex != targetIndex)
			{
				// Clamping keeps the index inside the working list, so dragging below the last row
				// lands on the last slot.
				targetIndex = Mathf.Clamp(targetIndex, 0, draggedUnitItems.Count - 1);
				// Remove then insert shifts the items between the old and new slots by one place.
				draggedUnitItems.RemoveAt(draggedItemVirtualIndex);
				draggedUnitItems.Insert(targetIndex, itemUITransform);
				RefreshUnitItemsAndGhostPosition();
				draggedItemVirtualIndex = targetIndex;
			}
		}

		void IDragDropTarget.OnDragDropCancelled(ref DragDropWindow.Data data)
		{
		}

		/// <summary>
		/// The drop itself is handled in IDragDropClient.OnDragDropCompleted, since this component
		/// is also the drag client.
		/// </summary>
		void IDragDropTarget.OnDragDropCompleted(ref DragDropWindow.Data data)
		{
		}

		void IDragDropClient.OnDragDropUpdated(ref DragDropWindow.Data data)
		{
		}

		/// <summary>
		/// Nothing was committed, so the working state is discarded and the items are rebuilt from
		/// the stored participant data.
		/// </summary>
		void IDragDropClient.OnDragDropCancelled(ref DragDropWindow.Data data)
		{
			ResetDragValues();
			Refresh(ref participantInfo);
		}

		/// <summary>
		/// Commits a reorder only when the drop lands on this same participant item. Every other
		/// outcome resets and rebuilds from the stored data.
		/// </summary>
		void IDragDropClient.OnDragDropCompleted(ref DragDropWindow.Data data)
		{
			IDragDropTarget hoveredTarget = data.HoveredTarget;
			if (hoveredTarget == null)
			{
				ResetDragValues();
				Refresh(ref participantInfo);
				return;
			}
			BattleArmyScreen_ParticipantItem participantItem = hoveredTarget as BattleArmyScreen_ParticipantItem;
			if (participantItem != this)
			{
				ResetDragValues();
				Refresh(ref participantInfo);
				return;
			}
			// Writes the working order into the hierarchy, so the dragged item's sibling index
			// becomes its final slot.
			int i = 0;
			for (int count = draggedUnitItems.Count; i < count; i++)
			{
				draggedUnitItems[i].transform.SetSiblingIndex(i);
			}
			int siblingIndex = draggedItem.UITransform.transform.GetSiblingIndex();
			if (siblingIndex != draggedItemOriginIndex)
			{
				// This must run before ResetDragValues, because OnUnitItemMoved reads
				// draggedItemOriginIndex, which the reset sets to -1. This branch calls no
				// Refresh, so the hierarchy keeps the new order.
				OnUnitItemMoved(draggedItemOriginIndex, siblingIndex);
				ResetDragValues();
			}
			else
			{
				ResetDragValues();
				Refresh(ref participantInfo);
			}
		}

		/// <summary>
		/// Attaches the collaborators that the pool callbacks and the drag code use; it has to run
		/// before items are created, because LoadUnitItem reads reinforcementPanel.
		/// </summary>
		public void PostLoad(IBattleArmyScreen battleArmyScreen, IReinforcementPanel reinforcementPanel)
		{
			this.battleArmyScreen = battleArmyScreen;
			this.reinforcementPanel = reinforcementPanel;
			unitItemsPool.ReserveItems(8);
			mouseCursorService = Services.GetService<IMouseCursorService>();
			dragDropWindow = WindowsUtils.GetWindow<DragDropWindow>();
			dragDropTargets.Add(this);
			// These subscriptions are removed again in PreUnload.
			unitsScrollviewShowable.UITransform.PositionOrSizeChange += UnitsScrollviewShowable_PositionOrSizeChange;
			unitsScrollviewShowable.VisibilityChange += UnitsScrollviewShowable_VisibilityChange;
		}

		/// <summary>
		/// Reverses PostLoad: releases pooled items, drops services and the target list, and
		/// detaches the scroll-view events.
		/// </summary>
		public void PreUnload()
		{
			reinforcementPanel = null;
			ReleaseUnitItems();
			mouseCursorService = null;
			dragDropWindow = null;
			dragDropTargets.Clear();
			unitsScrollviewShowable.UITransform.PositionOrSizeChange -= UnitsScrollviewShowable_PositionOrSizeChange;
			unitsScrollviewShowable.VisibilityChange -= UnitsScrollviewShowable_VisibilityChange;
		}

		/// <summary>
		/// Stores the battle and participant, binds the stat items, and opens the unit list
		/// instantly with the toggle matched to it. It then prepares the unit-count tooltip,
		/// refreshes, and shows the element.
		/// </summary>
		public void Bind(SimulationEntityGUID battleGUID, ref ParticipantInfo participantInfo)
		{
			this.battleGUID = battleGUID;
			this.participantInfo = participantInfo;
			combatStrengthSingleStatItem.Bind<UIArmySingleStats>(UIMilitarySingleStats.CombatStrength, UIArmySingleStats.CombatStrength);
			upkeepStatItem.Bind<UIArmySingleStats>(UIMilitarySingleStats.MoneyUpkeep, UIArmySingleStats.MoneyUpkeep);
			UpdateScrollviewVisibility(visibility: true, instant: true);
			RefreshExpandToggle();
			UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIArmySingleStats.Units);
			// Without a mapper the icon falls back to UITexture.None, and the tooltip texts fall
			// back to error texts.
			numberOfUnitsIcon.Texture = ((enumUIMapper != null) ? enumUIMapper.GetImage(Helpers.DataUtils.ImageSize.Picto) : UITexture.None);
			numberOfUnitsTooltipTarget.Title = enumUIMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
			numberOfUnitsTooltipTarget.Description = enumUIMapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper relating to UIArmySingleStats Value: '" + UIArmySingleStats.Units.ToString() + "' of Type: 'SingleStatsArmy'");
			numberOfUnitsTooltipTarget.DebugInfo = "Enum Value: '" + UIArmySingleStats.Units.ToString() + "' of Type: 'UIArmySingleStats'";
			numberOfUnitsTooltip.Bind(TooltipUtils.TitleAndDescription, numberOfUnitsTooltipTarget, numberOfUnitsTooltipTarget);
			Refresh(ref participantInfo);
			base.UITransform.VisibleSelf = true;
		}

		/// <summary>
		/// Hides the element, returns all items to the pool, clears the bound state, and cancels
		/// any drag still in progress through the drag window.
		/// </summary>
		public void Unbind()
		{
			base.UITransform.VisibleSelf = false;
			ReleaseUnitItems();
			battleGUID = SimulationEntityGUID.Zero;
			participantInfo = default(ParticipantInfo);
			combatStrengthSingleStatItem.Unbind();
			upkeepStatItem.Unbind();
			hoveredItem = null;
			if (dragDropWindow.IsDragDropInProgress)
			{
				WindowsUtils.GetWindow<DragDropWindow>().CancelDragDrop();
			}
			mouseCursorService?.RemoveKey(MouseCursor.Keys.DraggableUIElementHovered);
		}

		/// <summary>
		/// Ignored while a drag is running or when no valid battle is bound. The drag-end paths
		/// call ResetDragValues first so this call goes through.
		/// </summary>
		public void Refresh(ref ParticipantInfo participantInfo)
		{
			if (!isDragDropInProgress && battleGUID.IsValid)
			{
				// The table layout stays off while items are added and reordered and is turned
				// back on only at the end.
				unitItemsTable.enabled = false;
				this.participantInfo = participantInfo;
				// The order matters: the items are built from the filtered infos, and the header
				// then reads both the item count and the filtered combat strength.
				FillBattleReportUnitInfos();
				RefreshUnitItemsAndStyle();
				RefreshHeader();
				headerLayout.ArrangeChildren();
				unitItemsTable.enabled = true;
			}
		}

		public void SetTooltipAnchor(UITransform anchor, UITooltipAnchorMode anchorMode)
		{
			combatStrengthSingleStatItem.SetTooltipAnchor(anchor, anchorMode);
			upkeepStatItem.SetTooltipAnchor(anchor, anchorMode);
			numberOfUnitsTooltip.Anchor = anchor;
			numberOfUnitsTooltip.AnchorMode = anchorMode;
			centerCameraToButtonTooltip.Anchor = anchor;
			centerCameraToButtonTooltip.AnchorMode = anchorMode;
			expandToggleTooltip.Anchor = anchor;
			expandToggleTooltip.AnchorMode = anchorMode;
		}

		/// <summary>
		/// Returns a reference to the stored copy, so a caller writing through it changes this
		/// item's data.
		/// </summary>
		public ref ParticipantInfo GetParticipantInfo()
		{
			return ref participantInfo;
		}

		/// <summary>
		/// The button and toggle are loaded before base.Load and subscribed after it. The pool gets
		/// LoadUnitItem and UnloadUnitItem as per-item callbacks.
		/// </summary>
		protected override void Load()
		{
			centerCameraToButton.LoadIfNecessary();
			expandToggle.LoadIfNecessary();
			base.Load();
			centerCameraToButton.LeftClick += CenterCameraToButton_LeftClick;
			expandToggle.Switch += ExpandToggle_Switch;
			styleAdditionalTagListeners.Reload();
			unitItemsPool.Load(unitItemsTable, unitItemPrefab, LoadUnitItem, UnloadUnitItem);
		}

		/// <summary>
		/// Undoes Load's subscriptions and unloads the pool before the base unload.
		/// </summary>
		protected override void Unload()
		{
			centerCameraToButton.LeftClick -= CenterCameraToButton_LeftClick;
			expandToggle.Switch -= ExpandToggle_Switch;
			styleAdditionalTagListeners.Unload();
			unitItemsPool.Unload();
			base.Unload();
		}

		/// <summary>
		/// Height of the table for the current item count: rows*itemHeight + (rows-1)*spacing +
		/// 2*margin. For example, 5 items in 4 columns with height 80, spacing 4 and margin 6 gives
		/// 2*80 + 4 + 12 = 176. It reads currentUnitItems[0] for the item height; with no items it
		/// returns zero.
		/// </summary>
		private float GetScrollviewPreferredHeight()
		{
			int count = currentUnitItems.Count;
			if (count == 0)
			{
				return 0f;
			}
			int rowCount = count / unitItemsTable.FixedLinesCount;
			if (count % unitItemsTable.FixedLinesCount > 0)
			{
				rowCount++;
			}
			return (float)rowCount * currentUnitItems[0].UITransform.Height + (float)(rowCount - 1) * unitItemsTable.VerticalSpacing + 2f * unitItemsTable.VerticalMargin;
		}

		/// <summary>
		/// Clears all drag state, restores the ghost's parent and the table layout, and tells the
		/// dragged item's deploy appendix that the drag ended.
		/// </summary>
		private void ResetDragValues()
		{
			draggedUnitItems.Clear();
			draggedUnitItemGhost.transform.SetParent(unitsScrollviewShowable.transform);
			draggedUnitItemGhost.VisibleSelf = false;
			unitItemsTable.enabled = true;
			draggedItemOriginIndex = -1;
			draggedItemVirtualIndex = -1;
			isDragDropInProgress = false;
			draggedItem.Appendix<UnitItemAppendix_DeployUnit>()?.DragFinished();
			draggedItem = null;
			// The draggable-cursor key is kept if the mouse still rests on an item after the drop.
			if (GetHoveredUnitItem() == null)
			{
				mouseCursorService?.RemoveKey(MouseCursor.Keys.DraggableUIElementHovered);
			}
		}

		/// <summary>
		/// Lays out every item in draggedUnitItems by its list index, putting the ghost in the
		/// dragged item's slot instead of moving the item itself.
		/// </summary>
		private void RefreshUnitItemsAndGhostPosition()
		{
			UITransform draggedItemTransform = draggedItem.UITransform;
			float horizontalMargin = unitItemsTable.HorizontalMargin;
			float columnSpacing = unitItemsTable.HorizontalMargin;
			float verticalMargin = unitItemsTable.VerticalMargin;
			float verticalSpacing = unitItemsTable.VerticalSpacing;
			float width = draggedItemTransform.Width;
			float height = draggedItemTransform.Height;
			bool isGhostPlaced = false;
			int i = 0;
			for (int count = draggedUnitItems.Count; i < count; i++)
			{
				// For example, with 4 columns, index 5 gives column 1 and row 1, so x = margin +
				// spacing + width and y = verticalMargin + verticalSpacing + height.
				float column = i % unitItemsTable.FixedLinesCount;
				int row = Mathf.FloorToInt(i / unitItemsTable.FixedLinesCount);
				float x = horizontalMargin + columnSpacing * column + width * column;
				float y = verticalMargin + verticalSpacing * (float)row + height * (float)row;
				Vector2 position = new Vector2(x, y);
				if (draggedUnitItems[i] == draggedItemTransform)
				{
					draggedUnitItemGhost.Position2D = position;
					isGhostPlaced = true;
				}
				else
				{
					draggedUnitItems[i].Position2D = position;
				}
			}
			// The ghost stays hidden if the dragged item is not found in the working list.
			draggedUnitItemGhost.UITransform.VisibleSelf = isGhostPlaced;
		}

		/// <summary>
		/// Returns the first visible item under the mouse, or null when there is none.
		/// </summary>
		private UnitItem_DragArea GetHoveredUnitItem()
		{
			Vector2 mousePosition = InputUtils.GetUIGlobalMousePosition();
			int i = 0;
			for (int count = currentUnitItems.Count; i < count; i++)
			{
				UnitItem_DragArea unitItem = currentUnitItems[i];
				if (unitItem != null && unitItem.UITransform.VisibleGlobally && unitItem.UITransform.Contains(mousePosition))
				{
					return unitItem;
				}
			}
			return null;
		}

		/// <summary>
		/// The unit GUID is taken from the drag's origin index, because no refresh has happened
		/// since the drag began, so workingBattleReportUnitInfos still has the old order.
		/// </summary>
		private void OnUnitItemMoved(int previousPosition, int newPosition)
		{
			SandboxManager.PostOrder(new OrderBattleChangeReserveUnitOrder
			{
				BattleGUID = battleGUID,
				BattleUnitGUID = workingBattleReportUnitInfos.Data[draggedItemOriginIndex].BattleUnitGuid,
				IndexToMoveFrom = previousPosition,
				IndexToMoveTo = newPosition
			});
		}

		private void UpdateScrollviewVisibility(bool visibility, bool instant = false)
		{
			unitsScrollviewShowable.UpdateVisibility(visibility, instant);
			firstSlotOrnamentShowable.UpdateVisibility(visibility, instant);
		}

		/// <summary>
		/// Sets the height animation to run from the current height to the full table height when
		/// opening, or to zero when closing, and then changes visibility. With no items the target
		/// height is zero.
		/// </summary>
		private void ExpandToggle_Switch(IUIToggle toggle, bool state)
		{
			if (state)
			{
				float scrollviewPreferredHeight = GetScrollviewPreferredHeight();
				IUIAnimationItem<float> showHeightAnimation = showUnitsAnimatorComponent.FindItem<float>(ItemIdentifiers.Height);
				showHeightAnimation.Min = unitsScrollviewShowable.UITransform.Height;
				showHeightAnimation.Max = scrollviewPreferredHeight;
			}
			else
			{
				IUIAnimationItem<float> hideHeightAnimation = hideUnitsAnimatorComponent.FindItem<float>(ItemIdentifiers.Height);
				hideHeightAnimation.Min = unitsScrollviewShowable.UITransform.Height;
				hideHeightAnimation.Max = 0f;
			}
			UpdateScrollviewVisibility(state);
			RefreshExpandToggle();
		}

		/// <summary>
		/// Keeps only infos with a valid unit GUID whose state is neither Dead nor MarkedForDeath.
		/// A null array yields an empty list.
		/// </summary>
		private void FillBattleReportUnitInfos()
		{
			workingBattleReportUnitInfos.Clear();
			int unitInfoCount = participantInfo.BattleReportUnitInfos?.Length ?? 0;
			for (int j = 0; j < unitInfoCount; j++)
			{
				ref BattleReportUnitInfo unitInfo = ref participantInfo.BattleReportUnitInfos[j];
				if (unitInfo.UnitGuid.IsValid && unitInfo.BattleUnitState != BattleUnitState.Dead && unitInfo.BattleUnitState != BattleUnitState.MarkedForDeath)
				{
					workingBattleReportUnitInfos.Add(ref unitInfo);
				}
			}
		}

		private void RefreshHeader()
		{
			participantTitleLabel.Text = participantInfo.EntityName.ToString();
			combatStrengthSingleStatItem.Refresh(participantInfo.ParticipantGUID, SimulationEntityGUID.Zero, GetWorkingInfosCombatStrength());
			// Counts displayed items, so filtered-out units are not included.
			numberOfUnitsLabel.Text = currentUnitItems.Count.ToString();
			// The upkeep stat is refreshed only when it is shown for this participant's empire.
			upkeepStatItem.UITransform.VisibleSelf = Utils.GameUtils.MilitaryForce.ShouldShowMoneyUpkeep(participantInfo.EmpireIndex);
			if (upkeepStatItem.UITransform.VisibleSelf)
			{
				upkeepStatItem.Refresh(participantInfo.ParticipantGUID, SimulationEntityGUID.Zero, participantInfo.Upkeep);
			}
		}

		/// <summary>
		/// Sets the Highlighted tag when the presentation cursor is on this participant, and the
		/// Locked tag when any deploy failure flag is set.
		/// </summary>
		private void RefreshAdditionalTags(UIBattleActionsFailureFlags battleActionsFailureFlags)
		{
			styleAdditionalTagListeners.ClearTags();
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportParticipantCursor battleReportParticipantCursor && participantInfo.ParticipantGUID == battleReportParticipantCursor.ParticipantGuid)
			{
				styleAdditionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted);
			}
			if (battleActionsFailureFlags != 0)
			{
				styleAdditionalTagListeners.AddTag(StyleAdditionalTagsIdentifiers.Locked);
			}
			styleAdditionalTagListeners.ApplyTags();
		}

		private void RefreshExpandToggle()
		{
			bool shown = unitsScrollviewShowable.Shown;
			// The tooltip key and the toggle state both follow whether the scroll view is shown.
			expandToggleTooltip.Message = (shown ? "%ParticipantItemReduceTitle" : "%ParticipantItemExpandTitle");
			expandToggle.State = shown;
		}

		/// <summary>
		/// Sums combat strength over the filtered infos, so it matches the displayed units.
		/// </summary>
		private FixedPoint GetWorkingInfosCombatStrength()
		{
			FixedPoint combatStrength = FixedPoint.Zero;
			int i = 0;
			for (int unitInfoCount = workingBattleReportUnitInfos?.Length ?? 0; i < unitInfoCount; i++)
			{
				combatStrength += workingBattleReportUnitInfos.Data[i].CombatStrength;
			}
			return combatStrength;
		}

		/// <summary>
		/// Reconciles items with the filtered infos while reusing existing ones. With items [A,B,C]
		/// and infos [B,D], B is found at 1 and nulled, giving [B,A,null,C]. D is not found from
		/// index 1, so a new item E is inserted, giving [B,E,A,null,C]. ReleaseUnitItems(2) then
		/// frees A and C, leaving [B,E].
		/// </summary>
		private void RefreshUnitItemsAndStyle()
		{
			int unitInfoCount = workingBattleReportUnitInfos?.Length ?? 0;
			int insertIndex = 0;
			Helpers.PresentationUtils.MilitaryForce.GetDeployUnitInfo(battleArmyScreen.BattleScreen.PresentationBattle, ref participantInfo, out var showLockedSpawn, out var showDeploySpawn, out var deployUnitFailureFlags);
			for (int i = 0; i < unitInfoCount; i++)
			{
				ref BattleReportUnitInfo unitInfo = ref workingBattleReportUnitInfos.Data[i];
				if (!unitInfo.UnitGuid.IsValid)
				{
					continue;
				}
				UnitItem_DragArea unitItem = null;
				// The search starts at insertIndex, so items already placed earlier in this pass
				// are never matched twice.
				int existingItemIndex = IndexOfUnitItem(unitInfo.UnitGuid, insertIndex);
				if (existingItemIndex >= 0)
				{
					unitItem = currentUnitItems[existingItemIndex];
					// Nulling the old slot keeps the reused item from being released with the
					// leftovers.
					currentUnitItems[existingItemIndex] = null;
					RefreshUnitItem(unitItem, ref unitInfo, ref participantInfo, showLockedSpawn, showDeploySpawn, deployUnitFailureFlags);
				}
				else
				{
					unitItem = unitItemsPool.GetOrCreateItem();
					unitItem.Bind(unitInfo.EmpireIndex, unitInfo.UnitGuid, unitInfo.UnitDefinitionName);
					// New items are given this element's transform as their drag-drop container.
					unitItem.SetDragDropContainer(UITransform);
					RefreshUnitItem(unitItem, ref unitInfo, ref participantInfo, showLockedSpawn, showDeploySpawn, deployUnitFailureFlags);
				}
				currentUnitItems.Insert(insertIndex++, unitItem);
			}
			// Everything after the placed items is either unmatched or a null slot, and all of it
			// is released.
			ReleaseUnitItems(insertIndex);
			// Iterates unitInfoCount entries, which assumes every working info had a valid GUID.
			// FillBattleReportUnitInfos already filters invalid ones, so the item count equals
			// unitInfoCount.
			for (int j = 0; j < unitInfoCount; j++)
			{
				currentUnitItems[j].transform.SetSiblingIndex(j);
				if (j == 0)
				{
					currentUnitItems[j].ApplyNewTag(StyleAdditionalTagsIdentifiers.First);
				}
				else
				{
					currentUnitItems[j].ClearAdditionalStyles();
				}
			}
			RefreshAdditionalTags(deployUnitFailureFlags);
		}

		/// <summary>
		/// Pushes one unit's data into the item and its optional appendices. The item is
		/// interactive only if it has a battle unit GUID, belongs to the local empire, and no flag
		/// in Disable is set.
		/// </summary>
		private void RefreshUnitItem(UnitItem_DragArea sourceUnitItem, ref BattleReportUnitInfo battleReportUnitInfo, ref ParticipantInfo participantInfo, bool showLockedSpawn, bool showDeployUnitButton, UIBattleActionsFailureFlags deployUnitFailureFlags)
		{
			sourceUnitItem.Refresh(battleReportUnitInfo.EmpireIndex, battleReportUnitInfo.UnitGuid, battleReportUnitInfo.UnitDefinitionName, battleReportUnitInfo.VeterancyLevel);
			sourceUnitItem.Appendix<UnitItemAppendix_HealthGauge>()?.Refresh(battleReportUnitInfo.HealthRatio, FixedPoint.Zero);
			sourceUnitItem.Appendix<UnitItemAppendix_Veterancy>()?.Refresh(battleReportUnitInfo.UnitGuid, (int)battleReportUnitInfo.VeterancyLevel);
			sourceUnitItem.Appendix<UnitItemAppendix_DeployUnit>()?.Refresh(battleArmyScreen.BattleScreen.PresentationBattle, ref participantInfo, battleReportUnitInfo.BattleUnitGuid, showLockedSpawn, showDeployUnitButton, deployUnitFailureFlags);
			sourceUnitItem.UnitItemTooltipTarget.Refresh(ref battleReportUnitInfo);
			bool interactive = battleReportUnitInfo.BattleUnitGuid.IsValid && battleReportUnitInfo.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex && (deployUnitFailureFlags & Disable) == 0;
			sourceUnitItem.SetInteractive(interactive);
		}

		/// <summary>
		/// Skips null slots and returns -1 when no item from startIndex on is bound to the GUID.
		/// </summary>
		private int IndexOfUnitItem(SimulationEntityGUID entityGUID, int startIndex = 0)
		{
			int i = startIndex;
			for (int count = currentUnitItems.Count; i < count; i++)
			{
				UnitItem_DragArea unitItem = currentUnitItems[i];
				if (unitItem != null && unitItem.IsBoundToUnitGUID(entityGUID))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// The hovered item is found before anything is unbound, so the cursor key can be cleared
		/// if that item is released.
		/// </summary>
		private void ReleaseUnitItems(int startIndex = 0)
		{
			UnitItem_DragArea hoveredUnitItem = GetHoveredUnitItem();
			int count = currentUnitItems.Count;
			for (int i = startIndex; i < count; i++)
			{
				currentUnitItems[i]?.Unbind();
				if (currentUnitItems[i] != null)
				{
					unitItemsPool.ReleaseItem(currentUnitItems[i]);
					if (hoveredUnitItem != null && hoveredUnitItem == currentUnitItems[i])
					{
						mouseCursorService?.RemoveKey(MouseCursor.Keys.DraggableUIElementHovered);
					}
				}
			}
			// Removes every entry from startIndex on, null slots included.
			currentUnitItems.RemoveRange(startIndex, count - startIndex);
		}

		/// <summary>
		/// Pool callback that runs once per created item; it uses reinforcementPanel, so PostLoad
		/// must have run.
		/// </summary>
		private void LoadUnitItem(UnitItem_DragArea item)
		{
			item.SetTooltipAnchor(reinforcementPanel.ContentTransform);
			item.LeftClick += Item_LeftClick;
			item.DragStart += Item_DragStart;
			item.MouseEnter += Item_MouseEnter;
			item.MouseLeave += Item_MouseLeave;
		}

		private void UnloadUnitItem(UnitItem_DragArea item)
		{
			item.SetTooltipAnchor(null);
			item.LeftClick -= Item_LeftClick;
			item.DragStart -= Item_DragStart;
			item.MouseEnter -= Item_MouseEnter;
			item.MouseLeave -= Item_MouseLeave;
		}

		/// <summary>
		/// Depending on the setting, a drag starts either from a click or from a drag gesture, and
		/// never from both.
		/// </summary>
		private void Item_LeftClick(UnitItem_DragArea unitItem)
		{
			if (SettingUtils.ActivateDragDropMovementByClick)
			{
				StartDrag(unitItem);
			}
		}

		private void Item_DragStart(UnitItem_DragArea unitItem, Vector2 mousePosition)
		{
			if (!SettingUtils.ActivateDragDropMovementByClick)
			{
				StartDrag(unitItem);
			}
		}

		private void Item_MouseEnter(UnitItem_DragArea item, Vector2 mousePosition)
		{
			if (!isDragDropInProgress)
			{
				mouseCursorService?.AddKey(MouseCursor.Keys.DraggableUIElementHovered);
				hoveredItem = item;
			}
		}

		private void Item_MouseLeave(UnitItem_DragArea item, Vector2 mousePosition)
		{
			// The cursor key is cleared when no item is under the mouse or when the item left is
			// the one recorded as hovered.
			if (!isDragDropInProgress && (GetHoveredUnitItem() == null || (hoveredItem != null && hoveredItem.SimulationEntityGUID == item.SimulationEntityGUID)))
			{
				mouseCursorService?.RemoveKey(MouseCursor.Keys.DraggableUIElementHovered);
				hoveredItem = null;
			}
		}

		private void UnitsScrollviewShowable_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
		{
			if (sizeChanged)
			{
				// The element's height tracks the bottom edge of the scroll view, so it grows and
				// shrinks with the expand and collapse animation.
				UITransform.Height = unitsScrollviewShowable.UITransform.Y + unitsScrollviewShowable.UITransform.Height;
			}
		}

		private void UnitsScrollviewShowable_VisibilityChange(UIAbstractShowable showable, UIAbstractShowable.VisibilityState oldState, UIAbstractShowable.VisibilityState newState)
		{
			// Auto-resize is on only while the scroll view is fully shown, so during transitions
			// the animations control the height.
			if (newState != UIAbstractShowable.VisibilityState.Visibility_Shown)
			{
				unitItemsTable.AutoResize = false;
			}
			else
			{
				unitItemsTable.AutoResize = true;
			}
		}

		private void CenterCameraToButton_LeftClick(IUIButton button)
		{
			// A tile index of zero or less is ignored; otherwise the camera centers on that tile
			// at its current zoom.
			if (participantInfo.TileIndex <= 0)
			{
				return;
			}
			Vector2 anchor = new Vector2(0.5f, 0.5f);
			WorldPosition worldPosition = new WorldPosition(participantInfo.TileIndex);
			if (worldPosition.IsWorldPositionValid())
			{
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, anchor, Presentation.Presentation.PresentationCameraController.ZoomRatio, 1f);
			}
		}
	}
}
