/*
 * Shows a battle-report unit's combat strength, veterancy and upkeep in the unit management panel.
 * PostLoad collects every stat item under the table and binds the three known ones to their stat
 * kinds. PreUnload unbinds every collected item, so PostLoad must come first. RefreshStats pushes
 * the unit's values into the items, flags strength lowered below base, and shows upkeep only for
 * empires where the game shows money upkeep.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	using Cyrotor.Mercury.Interop;
	using Cyrotor.UI;
	using System;
	using UnityEngine;

	/// <summary>
	/// Component dedicated to the battle unit stats in the unit management panel.
	/// </summary>
	public class UnitManagementPanel_BattleUnitStats : UIComponent, IUnitStatsPanel<BattleReportUnitInfo>
    {
		#region Fields

		[HeaderAttribute("Statistics")]
		[SerializeField]
		private UITransform singleStatTable = null;

		[SerializeField]
		private MilitarySingleStatItem combatStrengthStatItem = null;

		[SerializeField]
		private MilitarySingleStatItem veterancyStatItem = null;

		[SerializeField]
		private MilitarySingleStatItem upkeepStatItem = null;

		[NonSerialized]
		private MilitarySingleStatItem[] singleStatsItems = null;

		#endregion

		#region IUnitStatsPanel<BattleReportUnitInfo>

		UITransform IUnitStatsPanel<BattleReportUnitInfo>.UITransform
        {
			get
            {
				return this.UITransform;
            }
        }

		void IUnitStatsPanel<BattleReportUnitInfo>.PostLoad()
        {
			// Get all single stats items in panel
			this.singleStatsItems = this.singleStatTable.GetComponentsInChildren<MilitarySingleStatItem>();

			// Bind single stat items
			this.combatStrengthStatItem.Bind(UIMilitarySingleStats.CombatStrength, UIUnitSingleStats.CombatStrength);
			this.veterancyStatItem.Bind(UIMilitarySingleStats.VeterancyLevel, UIUnitSingleStats.VeterancyLevel);
			this.upkeepStatItem.Bind(UIMilitarySingleStats.Upkeep, UIUnitSingleStats.Upkeep);
		}

		void IUnitStatsPanel<BattleReportUnitInfo>.PreUnload()
        {
			// A null array gives a count of zero, so PreUnload without an earlier PostLoad does
			// nothing.
			int singleStatsItemsCount = (this.singleStatsItems?.Length ?? 0);

			for (int i = 0; i < singleStatsItemsCount; i++)
            {
				// Unbind single stat
				this.singleStatsItems[i].Unbind();
			}

			this.singleStatsItems = null;
		}

		void IUnitStatsPanel<BattleReportUnitInfo>.RefreshStats(ref BattleReportUnitInfo battleReportUnitInfo)
        {
			// Combat Strength
			this.combatStrengthStatItem.Refresh(battleReportUnitInfo.ArmyGuid, battleReportUnitInfo.UnitGuid, battleReportUnitInfo.CombatStrength);

			// Only strength below base counts as modified: base 20 with current 15 gives true,
			// while current 20 or 25 gives false; the inactive tag and both arrow arguments follow
			// this flag.
			bool isTheCombatStrengthModified = battleReportUnitInfo.BaseStrength > battleReportUnitInfo.CombatStrength;
			this.combatStrengthStatItem.SetInactiveTag(isTheCombatStrengthModified);
			this.combatStrengthStatItem.SetArrowVisibility(isTheCombatStrengthModified, isTheCombatStrengthModified == false);

			// Veterancy
			this.veterancyStatItem.Refresh(battleReportUnitInfo.ArmyGuid, battleReportUnitInfo.UnitGuid, battleReportUnitInfo.VeterancyLevel);

			// Upkeep
			this.upkeepStatItem.UITransform.VisibleSelf = GameUtils.MilitaryForce.ShouldShowMoneyUpkeep((int)battleReportUnitInfo.EmpireIndex);

            // The refresh is skipped while the item is hidden, so it keeps its previous upkeep
            // value.
            if (this.upkeepStatItem.UITransform.VisibleSelf == true)
            {
				this.upkeepStatItem.Refresh(battleReportUnitInfo.ArmyGuid, battleReportUnitInfo.UnitGuid, battleReportUnitInfo.Upkeep);
			}
		}

		#endregion
	}
}
