/*
 * Shows the details of at most one selected battle unit: its name, class and specialty, stats and
 * status, and, for units of the local empire, an actions panel. Refresh takes an index into the
 * unit info list, where a negative index means nothing is selected, in which case only the advice
 * label stays visible. Switching between none and one selected unit replays the content's show
 * transition. PostLoad finds the stats panel among the children and post-loads every sub-panel,
 * and PreUnload reverses this, so it must come after PostLoad.
 */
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
	public class BattleArmyScreen_BattleUnitManagementPanel : UIShowable
	{
		[SerializeField]
		private UIShowable contentShowable;

		[SerializeField]
		private UILabel selectUnitsAdvice;

		[SerializeField]
		private UILabel title;

		[SerializeField]
		private UIButton closeButton;

		[SerializeField]
		private UnitManagementPanel_BattleUnitActions unitActionsPanel;

		[Header("Unit Details")]
		[SerializeField]
		private UITable1D statsAndStatusLayout;

		[SerializeField]
		private UnitManagementPanel_ClassAndSpecialty classAndSpecialty;

		[SerializeField]
		private EntityStatusPanel entityStatusPanel;

		private IUnitStatsPanel<BattleReportUnitInfo> unitStatsPanel;

		private IBattleArmyScreen battleArmyScreen;

		private BattleArmyScreen_InBattlePanel inBattlePanel;

		/// <summary>
		/// Starting at -1 makes the first Refresh always count as a change and replay the content
		/// transition, with or without a selection.
		/// </summary>
		private int previousNumberOfSelectedUnits = -1;

		/// <summary>
		/// Returns the transform's current height rather than a computed one.
		/// </summary>
		public float GetWantedHeight()
		{
			return UITransform.Height;
		}

		public void PostLoad(IBattleArmyScreen battleArmyScreen, BattleArmyScreen_InBattlePanel inBattlePanel)
		{
			this.battleArmyScreen = battleArmyScreen;
			this.inBattlePanel = inBattlePanel;
			closeButton.LeftClick += CloseButton_LeftClick;
			// Uses the first child component that implements the interface and post-loads it
			// immediately.
			unitStatsPanel = base.transform.GetComponentInChildren<IUnitStatsPanel<BattleReportUnitInfo>>();
			unitStatsPanel.PostLoad();
			unitActionsPanel.PostLoad(this.battleArmyScreen);
			classAndSpecialty.PostLoad();
			entityStatusPanel.PostLoad();
		}

		public void PreUnload()
		{
			battleArmyScreen = null;
			inBattlePanel = null;
			unitStatsPanel.PreUnload();
			unitActionsPanel.PreUnload();
			classAndSpecialty.PreUnload();
			entityStatusPanel.PreUnload();
			closeButton.LeftClick -= CloseButton_LeftClick;
		}

		public void Refresh(PresentationBattle presentationBattle, int selectedUnitIndex, ListOfStruct<BattleReportUnitInfo> battleReportUnitInfos)
		{
			// When non-negative, selectedUnitIndex must be a valid index into
			// battleReportUnitInfos.Data; the count is only ever 0 or 1.
			bool hasSelectedUnit = selectedUnitIndex >= 0;
			int selectedUnitCount = (hasSelectedUnit ? 1 : 0);
			if (previousNumberOfSelectedUnits != selectedUnitCount)
			{
				// Hiding instantly and then showing animated replays the show whenever the view
				// switches between advice and details; going from unit A to unit B keeps the count
				// at 1 and does not replay it.
				contentShowable.Hide(instant: true);
				contentShowable.Show(instant: false);
			}
			selectUnitsAdvice.UITransform.VisibleSelf = !hasSelectedUnit;
			title.UITransform.VisibleSelf = hasSelectedUnit;
			classAndSpecialty.UITransform.VisibleSelf = hasSelectedUnit;
			statsAndStatusLayout.UITransform.VisibleSelf = hasSelectedUnit;
			closeButton.UITransform.VisibleSelf = hasSelectedUnit;
			if (hasSelectedUnit)
			{
				RefreshSingleUnit(presentationBattle, ref battleReportUnitInfos.Data[selectedUnitIndex]);
			}
			else
			{
				// The actions panel is handled separately because its visibility also depends on
				// ownership, which RefreshSingleUnit checks.
				unitActionsPanel.UITransform.VisibleSelf = false;
			}
			previousNumberOfSelectedUnits = selectedUnitCount;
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

		private void RefreshSingleUnit(PresentationBattle presentationBattle, ref BattleReportUnitInfo battleReportUnitInfo)
		{
			title.Text = battleReportUnitInfo.EntityName.ToString();
			// Actions appear only for units of the local empire; for other units the panel is
			// hidden and not refreshed.
			unitActionsPanel.UITransform.VisibleSelf = battleReportUnitInfo.EmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			if (unitActionsPanel.UITransform.VisibleSelf)
			{
				unitActionsPanel.Refresh(presentationBattle, ref battleReportUnitInfo);
			}
			classAndSpecialty.Refresh(battleReportUnitInfo.UnitDefinitionName);
			unitStatsPanel.RefreshStats(ref battleReportUnitInfo);
			// The battle unit guid is preferred when it is valid, and the plain unit guid is used
			// otherwise.
			SimulationEntityGUID simulationEntityGUID = ((!battleReportUnitInfo.BattleUnitGuid.IsValid) ? battleReportUnitInfo.UnitGuid : battleReportUnitInfo.BattleUnitGuid);
			bool showStatus = entityStatusPanel.ShouldBeShown(ref battleReportUnitInfo.StatusSummary);
			if (showStatus)
			{
				// Rebinding happens only when the target changes, so repeated refreshes of the
				// same unit keep the existing binding.
				if (!entityStatusPanel.IsBoundTo(simulationEntityGUID))
				{
					entityStatusPanel.Unbind();
					entityStatusPanel.Bind(simulationEntityGUID);
				}
				entityStatusPanel.Refresh(ref battleReportUnitInfo.StatusSummary, statsAndStatusLayout);
			}
			// When no status should be shown, the panel is unbound unless it already reports being
			// bound to SimulationEntityGUID.Zero.
			if (!showStatus && !entityStatusPanel.IsBoundTo(SimulationEntityGUID.Zero))
			{
				entityStatusPanel.Unbind();
			}
			entityStatusPanel.UpdateVisibility(showStatus);
		}

		private void CloseButton_LeftClick(IUIButton button)
		{
			// With a battle unit cursor active, closing goes back through that cursor; otherwise
			// the in-battle panel's selected item is deselected directly.
			if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor battleUnitCursor)
			{
				battleUnitCursor.Back();
			}
			else
			{
				inBattlePanel.UnselectUnitItem(inBattlePanel.SelectedItem);
			}
		}
	}
}
