/*
 * Fills a unit's statistics panel with combat strength, veterancy and upkeep. PostLoad collects
 * every stat item under the table and binds the three named items to their stat identifiers.
 * RefreshStats pushes values from a UnitInfo into those three items, and PreUnload unbinds every
 * collected item and drops the array.
 */
namespace Cyrotor.Mercury.UI
{
    using Cyrotor.UI;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Texts;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.UI.Helpers;

    public class UnitManagementPanel_UnitStats : UIComponent, IUnitStatsPanel<UnitInfo>
    {
        // FIELDS -----------------------------------------------------------------
        [UnityEngine.Header("Statistics")]
        [UnityEngine.SerializeField] private UITransform singleStatTable;
        [UnityEngine.SerializeField] private MilitarySingleStatItem combatStrengthStatItem;
        [UnityEngine.SerializeField] private MilitarySingleStatItem veterancyStatItem;
        [UnityEngine.SerializeField] private MilitarySingleStatItem upkeepStatItem;
        /// <summary>
        /// Holds all child stat items found in PostLoad, which can be more than the three named
        /// fields. It is null before PostLoad and after PreUnload.
        /// </summary>
        [System.NonSerialized]
        private MilitarySingleStatItem[] singleStatsItems = null;
        // INTERFACE IMPLEMENTATION -----------------------------------------------
        UITransform IUnitStatsPanel<UnitInfo>.UITransform => UITransform;
        void IUnitStatsPanel<UnitInfo>.PostLoad()
        {
            singleStatsItems = singleStatTable.GetComponentsInChildren<MilitarySingleStatItem>();
            this.combatStrengthStatItem.Bind(UIMilitarySingleStats.CombatStrength, UIUnitSingleStats.CombatStrength);
            this.veterancyStatItem.Bind(UIMilitarySingleStats.VeterancyLevel, UIUnitSingleStats.VeterancyLevel);
            this.upkeepStatItem.Bind(UIMilitarySingleStats.Upkeep, UIUnitSingleStats.Upkeep);
        }
        void IUnitStatsPanel<UnitInfo>.PreUnload()
        {
            // Because the count uses a null-conditional, the loop does nothing if PostLoad never
            // ran.
            for (int i = 0, count = singleStatsItems?.Length ?? 0; i < count; i++)
            {
                singleStatsItems[i].Unbind();
            }
            singleStatsItems = null;
        }
        void IUnitStatsPanel<UnitInfo>.RefreshStats(ref UnitInfo unitInfo)
        {
            this.combatStrengthStatItem.Refresh(unitInfo.ArmySimulationEntityGUID, unitInfo.SimulationEntityGUID, unitInfo.CombatStrength);
            // Example: a base strength of 100 with a combat strength of 70 counts as damaged, so
            // the item gets the inactive tag and arrow visibility (true, false). When both are 100
            // it gets (false, true).
            bool isDamaged = unitInfo.BaseStrength > unitInfo.CombatStrength;
            this.combatStrengthStatItem.SetInactiveTag(isDamaged);
            this.combatStrengthStatItem.SetArrowVisibility(isDamaged, !isDamaged);
            this.veterancyStatItem.Refresh(unitInfo.ArmySimulationEntityGUID, unitInfo.SimulationEntityGUID, unitInfo.VeterancyLevel);
            this.upkeepStatItem.UITransform.VisibleSelf = Utils.GameUtils.MilitaryForce.ShouldShowMoneyUpkeep(unitInfo.EmpireIndex);
            // The upkeep value only refreshes while the item is visible, so a hidden upkeep item
            // keeps its last value until it is shown again.
            if (this.upkeepStatItem.UITransform.VisibleSelf)
            {
                this.upkeepStatItem.Refresh(unitInfo.ArmySimulationEntityGUID, unitInfo.SimulationEntityGUID, unitInfo.Upkeep);
            }
        }
    }
}
