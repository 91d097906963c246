/*
 * Lists the units of the selected battle contender as pooled toggle items in a scroll view, and
 * drives a management sub-panel for the selected unit. Each Refresh rebuilds and sorts the unit
 * report infos and updates a parallel "before choreography" copy that feeds health and death
 * display. It then reuses existing items matched by GUID, reorders them to follow the infos, and
 * returns leftovers to the pool. Selection works in two modes: when the battle allows selecting
 * battle units, the screen and the world cursor own it; otherwise the panel keeps a single
 * selectedItem. Finally the scroll view height is fitted into the space the screen leaves above
 * the management panel.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI;
using Presentation = Cyrotor.Mercury.Presentation.Presentation;

public class BattleArmyScreen_InBattlePanel : UIPanel, IUnitItemSelector, IBattleArmyScreenPanel
{
	[SerializeField]
	protected UIScrollView scrollview;

	[SerializeField]
	private UITable2D battleUnitItemsTable;

	[SerializeField]
	private PrefabReference battleUnitItemPrefab;

	[SerializeField]
	private BattleArmyScreen_BattleUnitManagementPanel battleUnitManagementPanel;

	/// <summary>
	/// Rebuilt on every Refresh. After RefreshUnitItems, entry i matches item i in battleUnitItems,
	/// which IndexOfUnitItem results rely on when indexing this array.
	/// </summary>
	private ListOfStruct<BattleReportUnitInfo> currentBattleReportUnitInfos = new ListOfStruct<BattleReportUnitInfo>();

	/// <summary>
	/// Same length and order as currentBattleReportUnitInfos. RefreshUnitItem reads health and
	/// death from here rather than from the current info.
	/// </summary>
	private ListOfStruct<BattleReportUnitInfo> battleReportUnitInfosBeforeChoreography = new ListOfStruct<BattleReportUnitInfo>();

	private IBattleArmyScreen battleArmyScreen;

	private Pool<UnitItem_Toggle> battleUnitItemsPool;

	private PerformanceList<UnitItem_Toggle> battleUnitItems;

	/// <summary>
	/// Single local selection, used while the battle does not allow selecting battle units.
	/// </summary>
	private UnitItem_Toggle selectedItem;

	/// <summary>
	/// Value of CanSelectBattleUnits at the previous Refresh. SelectUnitItem and UnselectUnitItem
	/// update selectedItem only while this is false.
	/// </summary>
	private bool couldSelectBattleUnits;

	bool IBattleArmyScreenPanel.Shown => base.Shown;

	public UnitItem_Toggle SelectedItem => selectedItem;

	/// <summary>
	/// Always forwards the selection to the screen; the item is recorded locally only in the
	/// non-battle-selection mode.
	/// </summary>
	public void SelectUnitItem(UnitItem_Toggle sourceUnitItem)
	{
		battleArmyScreen.SelectUnit(sourceUnitItem.SimulationEntityGUID);
		if (!couldSelectBattleUnits)
		{
			selectedItem = sourceUnitItem;
		}
	}

	public void UnselectUnitItem(UnitItem_Toggle sourceUnitItem)
	{
		battleArmyScreen.SelectUnit(sourceUnitItem.SimulationEntityGUID, selected: false);
		if (!couldSelectBattleUnits)
		{
			selectedItem = null;
			Dirtyfy();
		}
	}

	/// <summary>
	/// Copies the unit's current info over its before-choreography entry so that its item shows the
	/// new health and death state. The management panel is refreshed too when this unit is the one
	/// selected.
	/// </summary>
	public void RefreshSpecificUnitAfterChoreography(SimulationEntityGUID unitGUID)
	{
		int unitIndex = IndexOfUnitItem(unitGUID);
		if (unitIndex < 0)
		{
			return;
		}
		PresentationBattle presentationBattle = battleArmyScreen.BattleScreen.PresentationBattle;
		_ = currentBattleReportUnitInfos?.Length;
		_ = battleReportUnitInfosBeforeChoreography?.Length;
		battleReportUnitInfosBeforeChoreography.Data[unitIndex] = currentBattleReportUnitInfos.Data[unitIndex];
		RefreshUnitItem(battleUnitItems.Data[unitIndex], presentationBattle, ref currentBattleReportUnitInfos.Data[unitIndex], ref battleReportUnitInfosBeforeChoreography.Data[unitIndex]);
		if (battleArmyScreen.IsBattleUnitSelected(unitGUID))
		{
			battleUnitManagementPanel.Refresh(battleArmyScreen.BattleScreen.PresentationBattle, unitIndex, currentBattleReportUnitInfos);
		}
	}

	/// <summary>
	/// Releasing the items unselects each one at the screen before both lists are emptied and the
	/// selection mode is reset.
	/// </summary>
	public void Clear()
	{
		ReleaseUnitItems();
		currentBattleReportUnitInfos.Clear();
		battleReportUnitInfosBeforeChoreography.Clear();
		selectedItem = null;
		couldSelectBattleUnits = false;
	}

	void IBattleArmyScreenPanel.PostLoad(IBattleArmyScreen battleArmyScreen)
	{
		this.battleArmyScreen = battleArmyScreen;
		// Pre-creates 24 pooled items.
		battleUnitItemsPool.ReserveItems(24);
		// Keeps the scroll view's maximum height in step with this panel's position inside the
		// screen.
		UITransform.GlobalPositionOrSizeChange += UITransform_GlobalPositionOrSizeChange;
		battleUnitManagementPanel.PostLoad(this.battleArmyScreen, this);
	}

	void IBattleArmyScreenPanel.PreUnload()
	{
		UITransform.GlobalPositionOrSizeChange -= UITransform_GlobalPositionOrSizeChange;
		battleArmyScreen = null;
		battleUnitManagementPanel.PreUnload();
	}

	void IBattleArmyScreenPanel.OnPresentationStarted()
	{
	}

	void IBattleArmyScreenPanel.OnPresentationShuttingDown()
	{
	}

	bool IBattleArmyScreenPanel.CatchNextInputEvent(ref InputEvent inputEvent)
	{
		return false;
	}

	protected override void Load()
	{
		base.Load();
		// The pool calls LoadUnitItem and UnloadUnitItem as items are created and destroyed, so
		// each item carries one Switch subscription.
		battleUnitItemsPool.Load(battleUnitItemsTable, battleUnitItemPrefab, LoadUnitItem, UnloadUnitItem);
	}

	protected override void Unload()
	{
		battleUnitItemsPool.Unload();
		base.Unload();
	}

	protected override void OnBeginShow(bool instant)
	{
		base.OnBeginShow(instant);
		battleUnitManagementPanel.Show(instant);
	}

	protected override void OnBeginHide(bool instant)
	{
		base.OnBeginHide(instant);
		battleUnitManagementPanel.Hide(instant);
	}

	protected override void OnEndHide(bool instant)
	{
		// Clearing after hiding makes the next show rebuild every item from scratch.
		Clear();
		base.OnEndHide(instant);
	}

	protected override void Refresh()
	{
		base.Refresh();
		PresentationBattle presentationBattle = battleArmyScreen.BattleScreen.PresentationBattle;
		ref PresentationBattleContender selectedPresentationBattleContender = ref battleArmyScreen.BattleScreen.GetSelectedPresentationBattleContender();
		// Item 0 stands for the whole list. If it belongs to another empire than the selected
		// contender, every item is released so none is reused across contenders.
		if (currentBattleReportUnitInfos.Length > 0 && currentBattleReportUnitInfos.Data[0].EmpireIndex != selectedPresentationBattleContender.EmpireIndex)
		{
			ReleaseUnitItems();
		}
		FillInBattleUnitInfos(presentationBattle, ref selectedPresentationBattleContender);
		// Must follow FillInBattleUnitInfos, because it sizes its copy to the new count. It must
		// also precede RefreshUnitItems, which indexes both arrays with the same i.
		FillBattleReportUnitInfosBeforeChoreography();
		RefreshUnitItems(presentationBattle);
		bool canSelectBattleUnits = presentationBattle.CanSelectBattleUnits;
		// When the mode switches to battle-unit selection, the locally chosen item is re-selected
		// so the choice carries over to the screen.
		if (canSelectBattleUnits && !couldSelectBattleUnits && selectedItem != null)
		{
			SelectUnitItem(selectedItem);
		}
		couldSelectBattleUnits = canSelectBattleUnits;
		if (!couldSelectBattleUnits)
		{
			int unitIndex = ((selectedItem != null) ? IndexOfUnitItem(selectedItem.SimulationEntityGUID) : (-1));
			battleUnitManagementPanel.Refresh(presentationBattle, unitIndex, currentBattleReportUnitInfos);
		}
		else
		{
			// In battle-selection mode the selected unit comes from the cursor. No cursor unit, or
			// an undeployed one, clears the selection and the management panel.
			BattleUnitCursor battleUnitCursor = Presentation.PresentationCursorController.CurrentCursor as BattleUnitCursor;
			PresentationBattleUnit presentationBattleUnit = battleUnitCursor?.BattleUnit;
			if (presentationBattleUnit == null || presentationBattleUnit.BattleUnitInfo.IsUndeployed)
			{
				battleUnitManagementPanel.Refresh(presentationBattle, -1, currentBattleReportUnitInfos);
				selectedItem = null;
				ComputeScrollviewHeight();
				return;
			}
			SimulationEntityGUID unitGuid = battleUnitCursor.BattleUnit.BattleUnitInfo.UnitGuid;
			SimulationEntityGUID battleUnitGuid = battleUnitCursor.BattleUnit.BattleUnitInfo.BattleUnitGuid;
			// Prefers BattleUnitGuid when valid, falling back to UnitGuid. Items are bound with
			// this same key in RefreshUnitItems, so the lookup matches.
			SimulationEntityGUID unitGUID = (battleUnitGuid.IsValid ? battleUnitGuid : unitGuid);
			int selectedUnitIndex = IndexOfUnitItem(unitGUID);
			battleUnitManagementPanel.Refresh(presentationBattle, selectedUnitIndex, currentBattleReportUnitInfos);
			if (selectedUnitIndex >= 0)
			{
				selectedItem = battleUnitItems.Data[selectedUnitIndex];
			}
			else
			{
				Diagnostics.LogError($"Couldn't find any unitItem related to selected unit #{presentationBattleUnit.SimulationEntityGuid} (see HGPROD-21256).");
				return;
			}
			battleUnitManagementPanel.Refresh(presentationBattle, selectedUnitIndex, currentBattleReportUnitInfos);
		}
		ComputeScrollviewHeight();
	}

	/// <summary>
	/// Before the battle state reaches Finished, only the main participant's units with a valid
	/// UnitGuid are listed. From Finished on, every participant's deployed units with a valid
	/// BattleUnitGuid are listed. Either way the result is sorted with the comparer, so item order
	/// follows it rather than participant order.
	/// </summary>
	private void FillInBattleUnitInfos(PresentationBattle presentationBattle, ref PresentationBattleContender presentationBattleContender)
	{
		currentBattleReportUnitInfos.Clear();
		if (presentationBattle.CurrentBattleState < PresentationBattleStatus.Finished)
		{
			FillInfosFromMainParticipant(ref presentationBattleContender);
		}
		else
		{
			FillInfosFromAllParticipants(ref presentationBattleContender);
		}
		AllocFreeSorter.Sort(currentBattleReportUnitInfos.Data, currentBattleReportUnitInfos.Length, GameUtils.ComparersUtils.BattleReportUnitInfoFreeAllocComparer.CompareRefDelegate);
	}

	private void FillInfosFromMainParticipant(ref PresentationBattleContender presentationBattleContender)
	{
		PresentationParticipant mainParticipant = presentationBattleContender.GetMainParticipant();
		int unitInfoCount = mainParticipant.ParticipantInfo.BattleReportUnitInfos?.Length ?? 0;
		for (int i = 0; i < unitInfoCount; i++)
		{
			ref BattleReportUnitInfo unitInfo = ref mainParticipant.ParticipantInfo.BattleReportUnitInfos[i];
			if (unitInfo.UnitGuid.IsValid)
			{
				currentBattleReportUnitInfos.Add(ref unitInfo);
			}
		}
	}

	private void FillInfosFromAllParticipants(ref PresentationBattleContender presentationBattleContender)
	{
		int participantCount = presentationBattleContender.Participants?.Count ?? 0;
		for (int i = 0; i < participantCount; i++)
		{
			PresentationParticipant presentationParticipant = presentationBattleContender.Participants[i];
			if (presentationParticipant == null)
			{
				continue;
			}
			int unitInfoCount = presentationParticipant.ParticipantInfo.BattleReportUnitInfos?.Length ?? 0;
			for (int j = 0; j < unitInfoCount; j++)
			{
				ref BattleReportUnitInfo unitInfo = ref presentationParticipant.ParticipantInfo.BattleReportUnitInfos[j];
				if (unitInfo.BattleUnitGuid.IsValid && !unitInfo.IsUndeployed)
				{
					currentBattleReportUnitInfos.Add(ref unitInfo);
				}
			}
		}
	}

	/// <summary>
	/// An entry is overwritten when either GUID or the health ratio differs from the current one.
	/// When the copy was empty, every entry is copied. Example: 5 current infos and an empty copy
	/// resize the copy to 5 and copy all 5.
	/// </summary>
	private void FillBattleReportUnitInfosBeforeChoreography()
	{
		bool forceCopy = false;
		int currentCount = currentBattleReportUnitInfos?.Length ?? 0;
		int previousCount = battleReportUnitInfosBeforeChoreography?.Length ?? 0;
		if (previousCount <= 0)
		{
			forceCopy = true;
		}
		if (currentCount != previousCount)
		{
			battleReportUnitInfosBeforeChoreography.Resize(currentCount);
		}
		for (int i = 0; i < currentCount; i++)
		{
			BattleReportUnitInfo battleReportUnitInfo = currentBattleReportUnitInfos.Data[i];
			ref BattleReportUnitInfo infoBeforeChoreography = ref battleReportUnitInfosBeforeChoreography.Data[i];
			if (battleReportUnitInfo.BattleUnitGuid != infoBeforeChoreography.BattleUnitGuid || battleReportUnitInfo.UnitGuid != infoBeforeChoreography.UnitGuid || battleReportUnitInfo.HealthRatio != infoBeforeChoreography.HealthRatio || forceCopy)
			{
				battleReportUnitInfosBeforeChoreography.Data[i] = battleReportUnitInfo;
			}
		}
	}

	/// <summary>
	/// itemCount counts the items already placed. Each info looks for its item only among unplaced
	/// items, moves it to slot itemCount, and nulls its old slot; leftovers are then released.
	/// Example: items [A,B,C] with infos [B,D] become [B,A,null,C], then [B,D,A,null,C], and
	/// releasing from 2 frees A and C. The table component is disabled during these moves and
	/// re-enabled at the end.
	/// </summary>
	private void RefreshUnitItems(PresentationBattle presentationBattle)
	{
		battleUnitItemsTable.enabled = false;
		int itemCount = 0;
		int infoCount = currentBattleReportUnitInfos?.Length ?? 0;
		_ = battleReportUnitInfosBeforeChoreography?.Length;
		for (int i = 0; i < infoCount; i++)
		{
			ref BattleReportUnitInfo currentBattleReportUnitInfo = ref currentBattleReportUnitInfos.Data[i];
			ref BattleReportUnitInfo battleReportUnitInfoBeforeChoreograhy = ref battleReportUnitInfosBeforeChoreography.Data[i];
			SimulationEntityGUID simulationEntityGUID = (currentBattleReportUnitInfo.BattleUnitGuid.IsValid ? currentBattleReportUnitInfo.BattleUnitGuid : currentBattleReportUnitInfo.UnitGuid);
			UnitItem_Toggle unitItem = null;
			int existingIndex = IndexOfUnitItem(simulationEntityGUID, itemCount);
			if (existingIndex >= 0)
			{
				unitItem = battleUnitItems.Data[existingIndex];
				battleUnitItems.Data[existingIndex] = null;
			}
			else
			{
				unitItem = battleUnitItemsPool.GetOrCreateItem();
				unitItem.Bind(currentBattleReportUnitInfo.EmpireIndex, simulationEntityGUID, currentBattleReportUnitInfo.UnitDefinitionName);
			}
			battleUnitItems.Insert(itemCount++, unitItem);
			RefreshUnitItem(unitItem, presentationBattle, ref currentBattleReportUnitInfo, ref battleReportUnitInfoBeforeChoreograhy);
			// Keeps the transform order equal to the list order.
			if (unitItem.transform.GetSiblingIndex() != i)
			{
				unitItem.transform.SetSiblingIndex(i);
			}
		}
		ReleaseUnitItems(itemCount);
		battleUnitItemsTable.enabled = true;
	}

	/// <summary>
	/// Death comes from the before-choreography info. The order icon shows the first that applies
	/// of locked, current order and fortified, and the played mark is hidden whenever one of them
	/// shows. Style tags: Dead takes precedence. Locked, HasPlayed or Ready apply only to the local
	/// empire's units. Selected can apply to any unit.
	/// </summary>
	private void RefreshUnitItem(UnitItem_Toggle sourceUnitItem, PresentationBattle presentationBattle, ref BattleReportUnitInfo currentBattleReportUnitInfo, ref BattleReportUnitInfo battleReportUnitInfoBeforeChoreograhy)
	{
		SimulationEntityGUID simulationEntityGUID = (currentBattleReportUnitInfo.BattleUnitGuid.IsValid ? currentBattleReportUnitInfo.BattleUnitGuid : currentBattleReportUnitInfo.UnitGuid);
		sourceUnitItem.Refresh(currentBattleReportUnitInfo.EmpireIndex, simulationEntityGUID, currentBattleReportUnitInfo.UnitDefinitionName, currentBattleReportUnitInfo.VeterancyLevel);
		bool isDead = battleReportUnitInfoBeforeChoreograhy.IsDead || battleReportUnitInfoBeforeChoreograhy.HealthRatio <= FixedPoint.Zero;
		sourceUnitItem.Appendix<UnitItemAppendix_HealthGauge>()?.Refresh(battleReportUnitInfoBeforeChoreograhy.HealthRatio, FixedPoint.Zero);
		sourceUnitItem.Appendix<UnitItemAppendix_Veterancy>()?.Refresh(currentBattleReportUnitInfo.UnitGuid, (int)currentBattleReportUnitInfo.VeterancyLevel);
		sourceUnitItem.Appendix<UnitItemAppendix_Dead>()?.Refresh(isDead);
		BattleOrderStatus battleUnitCurrentBattleOrderStatus = PresentationUtils.MilitaryForce.GetBattleUnitCurrentBattleOrderStatus(ref currentBattleReportUnitInfo);
		BattleOrderType battleUnitCurrentBattleOrderType = PresentationUtils.MilitaryForce.GetBattleUnitCurrentBattleOrderType(ref currentBattleReportUnitInfo);
		bool showLocked = PresentationUtils.MilitaryForce.ShouldShowUnitIsLockedFeedback(ref currentBattleReportUnitInfo, battleUnitCurrentBattleOrderStatus, presentationBattle) && !isDead;
		bool showCurrentOrder = PresentationUtils.MilitaryForce.ShouldShowBattleUnitCurrentOrderType(ref currentBattleReportUnitInfo, battleUnitCurrentBattleOrderType, battleUnitCurrentBattleOrderStatus, presentationBattle) && !isDead;
		bool showFortified = currentBattleReportUnitInfo.IsFortified && !isDead;
		bool hasCurrentOrder = showLocked || showCurrentOrder || showFortified;
		UIMapper enumUIMapper = null;
		if (showLocked)
		{
			enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(battleUnitCurrentBattleOrderStatus);
		}
		else if (showCurrentOrder)
		{
			enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(battleUnitCurrentBattleOrderType);
		}
		else if (showFortified)
		{
			enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(UIBattleActionsType.Fortify);
		}
		sourceUnitItem.Appendix<UnitItemAppendix_CurrentOrder>()?.Refresh(hasCurrentOrder, enumUIMapper);
		bool showHasPlayed = PresentationUtils.MilitaryForce.ShouldShowUnitPlayedFeedback(ref currentBattleReportUnitInfo, presentationBattle) && !hasCurrentOrder;
		sourceUnitItem.Appendix<UnitItemAppendix_HasPlayed>()?.Refresh(showHasPlayed);
		sourceUnitItem.ClearAdditionalStyles();
		bool isLocalEmpireUnit = currentBattleReportUnitInfo.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
		if (isDead)
		{
			sourceUnitItem.ApplyNewTag(StyleAdditionalTagsIdentifiers.Dead);
		}
		else if (isLocalEmpireUnit)
		{
			if (showLocked)
			{
				sourceUnitItem.ApplyNewTag(StyleAdditionalTagsIdentifiers.Locked);
			}
			else if (showHasPlayed)
			{
				sourceUnitItem.ApplyNewTag(StyleAdditionalTagsIdentifiers.HasPlayed);
			}
			else if (currentBattleReportUnitInfo.CanAttack || currentBattleReportUnitInfo.CanMove)
			{
				if (!hasCurrentOrder)
				{
					sourceUnitItem.ApplyNewTag(StyleAdditionalTagsIdentifiers.Ready);
				}
			}
		}
		bool isSelected = false;
		// Battle-selection mode asks the screen; otherwise the unit must match the locally
		// selected item.
		isSelected = (presentationBattle.CanSelectBattleUnits ? battleArmyScreen.IsBattleUnitSelected(simulationEntityGUID) : (selectedItem != null && selectedItem.SimulationEntityGUID == simulationEntityGUID));
		if (isSelected)
		{
			sourceUnitItem.ApplyNewTag(StyleAdditionalTagsIdentifiers.Selected);
		}
		sourceUnitItem.SetState(isSelected);
		sourceUnitItem.SetInteractive(!isDead);
		sourceUnitItem.UnitItemTooltipTarget.Refresh(ref currentBattleReportUnitInfo);
	}

	/// <summary>
	/// Example: a maximum of 800, Y of 100 and a management panel of 300 leave 400. A wanted list
	/// height of 250 gives 250, while 600 is capped at 400.
	/// </summary>
	private void ComputeScrollviewHeight()
	{
		float maximumHeight = battleArmyScreen.MaximumHeight;
		float wantedHeight = battleUnitManagementPanel.GetWantedHeight();
		float availableHeight = maximumHeight - (UITransform.Y + wantedHeight);
		float height = Mathf.Min(GetWantedHeight(), availableHeight);
		scrollview.UITransform.Height = height;
	}

	/// <summary>
	/// With no items only the offset and margins count; otherwise needs a nonzero FixedLinesCount. E.g. 7 items over 3 lines gives 3
	/// rows: 3*h + 2*spacing + 2*margin.
	/// </summary>
	private float GetWantedHeight()
	{
		int count = battleUnitItems.Count;
		if (count <= 0)
		{
			return scrollview.UITransform.Y + 2f * battleUnitItemsTable.VerticalMargin;
		}
		float height = battleUnitItems.Data[0].UITransform.Height;
		int fixedLinesCount = battleUnitItemsTable.FixedLinesCount;
		int lineCount = count / fixedLinesCount;
		if (count % fixedLinesCount > 0)
		{
			lineCount++;
		}
		float tableHeight = (float)lineCount * height + (float)(lineCount - 1) * battleUnitItemsTable.VerticalSpacing + 2f * battleUnitItemsTable.VerticalMargin;
		return scrollview.UITransform.Y + tableHeight;
	}

	/// <summary>
	/// Skips the null slots left by RefreshUnitItems. startingIndex limits the search to items not
	/// yet placed.
	/// </summary>
	private int IndexOfUnitItem(SimulationEntityGUID unitGUID, int startingIndex = 0)
	{
		int count = battleUnitItems.Count;
		for (int i = startingIndex; i < count; i++)
		{
			UnitItem_Toggle unitItem = battleUnitItems.Data[i];
			if (unitItem != null && unitItem.IsBoundToUnitGUID(unitGUID))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Each released item is unselected at the screen, hidden, unbound and returned to the pool.
	/// The range is then removed, null slots included.
	/// </summary>
	private void ReleaseUnitItems(int startingIndex = 0)
	{
		int count = battleUnitItems.Count;
		if (startingIndex == count)
		{
			return;
		}
		for (int i = startingIndex; i < count; i++)
		{
			UnitItem_Toggle unitItem = battleUnitItems.Data[i];
			if (unitItem != null)
			{
				UnselectUnitItem(unitItem);
				unitItem.UITransform.VisibleSelf = false;
				unitItem.Unbind();
				battleUnitItemsPool.ReleaseItem(unitItem);
			}
		}
		if (count - startingIndex > 0)
		{
			battleUnitItems.RemoveRange(startingIndex, count - startingIndex);
		}
	}

	private void LoadUnitItem(UnitItem_Toggle unitItem)
	{
		unitItem.LoadIfNecessary();
		unitItem.UITransform.VisibleSelf = false;
		// Tooltips anchor to this panel rather than to the item.
		unitItem.SetTooltipAnchor(base.UITransform);
		unitItem.Switch += BattleUnitItem_Toggle;
	}

	private void UnloadUnitItem(UnitItem_Toggle unitItem)
	{
		unitItem.Switch -= BattleUnitItem_Toggle;
	}

	/// <summary>
	/// Items without a valid GUID are ignored. In local mode the previous item is unselected first,
	/// so at most one stays selected, and the panel is marked dirty to restyle.
	/// </summary>
	private void BattleUnitItem_Toggle(UnitItem_Toggle sourceUnitItem, bool state)
	{
		if (!sourceUnitItem.SimulationEntityGUID.IsValid)
		{
			return;
		}
		bool canSelectBattleUnits = battleArmyScreen.BattleScreen.PresentationBattle.CanSelectBattleUnits;
		if (state)
		{
			if (!canSelectBattleUnits && selectedItem != null)
			{
				UnselectUnitItem(selectedItem);
			}
			SelectUnitItem(sourceUnitItem);
		}
		else
		{
			UnselectUnitItem(sourceUnitItem);
		}
		if (!canSelectBattleUnits)
		{
			Dirtyfy();
		}
	}

	private void UITransform_GlobalPositionOrSizeChange(bool positionChanged, bool sizeChanged)
	{
		// The maximum height is the screen's maximum height minus this panel's vertical offset
		// from the screen's top.
		scrollview.MaxHeight = battleArmyScreen.MaximumHeight - (UITransform.GlobalRect.y - battleArmyScreen.UITransform.GlobalRect.y);
	}

	/// <summary>
	/// These interface members forward to the UIPanel methods of the same names.
	/// </summary>
	void IBattleArmyScreenPanel.Show(bool instant)
	{
		Show(instant);
	}

	void IBattleArmyScreenPanel.Hide(bool instant)
	{
		Hide(instant);
	}

	void IBattleArmyScreenPanel.UpdateVisibility(bool visibility, bool instant)
	{
		UpdateVisibility(visibility, instant);
	}

	void IBattleArmyScreenPanel.RefreshNow()
	{
		RefreshNow();
	}
}
