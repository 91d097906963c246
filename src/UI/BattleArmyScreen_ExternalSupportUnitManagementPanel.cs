/*
 * Shows details for the selected units of one external support, re-parented under that support
 * item's anchor. A single selected unit gets its name, class and specialty, stats and status;
 * several get a selected count. Unit actions appear only for the local empire's supports. The
 * owning panel drives it through AttachTo or DetachIfNecessary followed by Refresh. PostLoad and
 * PreUnload bracket the child panels and the close-button subscription.
 */
using Cyrotor;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class BattleArmyScreen_ExternalSupportUnitManagementPanel : UIShowable
	{
		[UnityEngine.SerializeField]
		private UIShowable contentShowable;

		[UnityEngine.SerializeField]
		private UILabel selectUnitsAdvice;

		[UnityEngine.SerializeField]
		private UILabel title;

		[UnityEngine.SerializeField]
		private UILabel numberOfSelectedUnits;

		[UnityEngine.SerializeField]
		private UIButton closeButton;

		[UnityEngine.SerializeField]
		private UILabel availableUnitActionsLabel;

		[UnityEngine.SerializeField]
		private UnitManagementPanel_BattleExternalUnitActions unitActionsPanel;

		[Header("Unit Details")]
		[UnityEngine.SerializeField]
		private UITable1D statsAndStatusLayout;

		[UnityEngine.SerializeField]
		private UnitManagementPanel_ClassAndSpecialty classAndSpecialty;

		[UnityEngine.SerializeField]
		private EntityStatusPanel entityStatusPanel;

		private IUnitStatsPanel<BattleExternalUnit> unitStatsPanel;

		private IBattleArmyScreen battleArmyScreen;

		private IExternalSupportPanel externalSupportPanel;

		private BattleArmyScreen_BattleExternalSupportItem attachedItem;

		/// <summary>
		/// -1 stands for no refresh yet, so the first Refresh always sees a changed count.
		/// </summary>
		private int previousNumberOfSelectedUnits = -1;

		/// <summary>
		/// Does nothing when already attached to the same item. Otherwise it hides instantly from
		/// the old item, moves under the new item's anchor, then shows.
		/// </summary>
		public void AttachTo(BattleArmyScreen_BattleExternalSupportItem externalSupportItem, bool instant = false)
		{
			if (!(attachedItem == externalSupportItem))
			{
				DetachIfNecessary(true);
				attachedItem = externalSupportItem;
				base.transform.SetParent(externalSupportItem.UnitManagementPanelAnchor.transform);
				Show(instant);
			}
		}

		/// <summary>
		/// Hides only while attached, so repeated calls do nothing.
		/// </summary>
		public void DetachIfNecessary(bool instant = false)
		{
			if (!(attachedItem == null))
			{
				Hide(instant);
				attachedItem = null;
			}
		}

		public void PostLoad(IBattleArmyScreen battleArmyScreen, IExternalSupportPanel externalSupportPanel)
		{
			this.battleArmyScreen = battleArmyScreen;
			this.externalSupportPanel = externalSupportPanel;
			closeButton.LeftClick += CloseButton_LeftClick;
			// The stats panel is found among the children rather than assigned as a field, and it
			// must exist before its PostLoad call below.
			unitStatsPanel = transform.GetComponentInChildren<IUnitStatsPanel<BattleExternalUnit>>();
			unitActionsPanel.PostLoad(this.battleArmyScreen);
			classAndSpecialty.PostLoad();
			unitStatsPanel.PostLoad();
			entityStatusPanel.PostLoad();
		}

		public void PreUnload()
		{
			battleArmyScreen = null;
			externalSupportPanel = null;
			unitActionsPanel.PreUnload();
			classAndSpecialty.PreUnload();
			unitStatsPanel.PreUnload();
			entityStatusPanel.PreUnload();
			closeButton.LeftClick -= CloseButton_LeftClick;
		}

		public void Refresh(BattleExternalSupportSnapshot.Data externalSupportData, ref BattleExternalSupport selectedBattleExternalSupport, ListOfStruct<BattleExternalUnit> selectedExternalUnits)
		{
			int selectedUnitCount = (selectedExternalUnits != null) ? selectedExternalUnits.Length : 0;
			bool hasSelection = selectedUnitCount > 0;
			bool isSingleSelection = selectedUnitCount == 1;
			bool isMultipleSelection = hasSelection && !isSingleSelection;
			// The content replays its show animation when the count changes from -1, 0 or 1. For
			// example, 0→1 and 1→2 replay it, while 2→3 does not, because the previous count is
			// above 1.
			if (previousNumberOfSelectedUnits != selectedUnitCount && previousNumberOfSelectedUnits <= 1)
			{
				contentShowable.Hide(true);
				contentShowable.Show(false);
			}
			selectUnitsAdvice.UITransform.VisibleSelf = !hasSelection;
			title.UITransform.VisibleSelf = isSingleSelection;
			availableUnitActionsLabel.UITransform.VisibleSelf = isMultipleSelection;
			numberOfSelectedUnits.UITransform.VisibleSelf = isMultipleSelection;
			classAndSpecialty.UITransform.VisibleSelf = isSingleSelection;
			statsAndStatusLayout.UITransform.VisibleSelf = isSingleSelection;
			closeButton.UITransform.VisibleSelf = hasSelection;
			// Actions are offered only when the support belongs to the local empire and at least
			// one unit is selected.
			unitActionsPanel.UITransform.VisibleSelf = (selectedBattleExternalSupport.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex && hasSelection);
			previousNumberOfSelectedUnits = selectedUnitCount;
			if (hasSelection)
			{
				if (isSingleSelection)
				{
					RefreshSingleUnit(ref selectedExternalUnits.Data[0]);
				}
				if (unitActionsPanel.UITransform.VisibleSelf)
				{
					unitActionsPanel.Refresh(externalSupportData, ref selectedBattleExternalSupport);
				}
				if (numberOfSelectedUnits.UITransform.VisibleSelf)
				{
					// The ratio compares the selected units with all units of the support, for
					// example 2 of 5.
					string text = FormatUtils.FormatRatio(selectedUnitCount, selectedBattleExternalSupport.UnitCount);
					numberOfSelectedUnits.Text = TextUtils.StartLocalize("%MilitaryForceManagementPanelSelectedUnitCountFormat").AddParam(text, selectedUnitCount, true).Translate(text + " units selected");
				}
			}
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			contentShowable.Show(instant);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			contentShowable.Hide(instant);
		}

		/// <summary>
		/// The status panel is rebound only when the shown unit changes. When there is no status to
		/// show, it is unbound unless it is already bound to Zero.
		/// </summary>
		private void RefreshSingleUnit(ref BattleExternalUnit battleExternalUnit)
		{
			title.Text = battleExternalUnit.EntityName.ToString();
			classAndSpecialty.Refresh(battleExternalUnit.UnitDefinition);
			unitStatsPanel.RefreshStats(ref battleExternalUnit);
			bool shouldShowStatusPanel = entityStatusPanel.ShouldBeShown(ref battleExternalUnit.EntityStatusSummary);
			if (shouldShowStatusPanel)
			{
				if (!entityStatusPanel.IsBoundTo(battleExternalUnit.UnitGuid))
				{
					entityStatusPanel.Unbind();
					entityStatusPanel.Bind(battleExternalUnit.UnitGuid);
				}
				entityStatusPanel.Refresh(ref battleExternalUnit.EntityStatusSummary, statsAndStatusLayout, 0f);
			}
			if (!shouldShowStatusPanel && !entityStatusPanel.IsBoundTo(SimulationEntityGUID.Zero))
			{
				entityStatusPanel.Unbind();
			}
			entityStatusPanel.UpdateVisibility(shouldShowStatusPanel, false);
		}

		/// <summary>
		/// While a battle report external support cursor is active, closing steps that cursor back
		/// and leaves the selection untouched. Otherwise it clears the selection of the attached
		/// item's collection, so attachedItem must be set.
		/// </summary>
		private void CloseButton_LeftClick(IUIButton button)
		{
			BattleReportExternalSupportCursor battleReportExternalSupportCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as BattleReportExternalSupportCursor;
			if (battleReportExternalSupportCursor != null)
			{
				battleReportExternalSupportCursor.Back();
				return;
			}
			externalSupportPanel.UnselectAll((SimulationEntityGUID)attachedItem.BattleExternalSupportInfo.EntityGuid);
		}
	}
}
