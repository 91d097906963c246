/*
 * Shows combat strength, veterancy and upkeep for an external battle unit. PostLoad collects every
 * MilitarySingleStatItem under the stat table for later unbinding and binds the three named items,
 * and PreUnload unbinds all collected items. RefreshStats marks strength as weakened when base
 * strength exceeds combat strength, and shows and refreshes upkeep only when the unit's empire
 * should see money upkeep.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public class UnitManagementPanel_BattleExternalUnitStats : UIComponent, IUnitStatsPanel<BattleExternalUnit>
	{
		[Header("Statistics")]
		[SerializeField]
		private UITransform singleStatTable;

		[SerializeField]
		private MilitarySingleStatItem combatStrengthStatItem;

		[SerializeField]
		private MilitarySingleStatItem veterancyStatItem;

		[SerializeField]
		private MilitarySingleStatItem upkeepStatItem;

		[NonSerialized]
		private MilitarySingleStatItem[] singleStatsItems;

		UITransform IUnitStatsPanel<BattleExternalUnit>.UITransform => UITransform;

		void IUnitStatsPanel<BattleExternalUnit>.PostLoad()
		{
			singleStatsItems = singleStatTable.GetComponentsInChildren<MilitarySingleStatItem>();
			combatStrengthStatItem.Bind(UIMilitarySingleStats.CombatStrength, UIUnitSingleStats.CombatStrength);
			veterancyStatItem.Bind(UIMilitarySingleStats.VeterancyLevel, UIUnitSingleStats.VeterancyLevel);
			upkeepStatItem.Bind(UIMilitarySingleStats.Upkeep, UIUnitSingleStats.Upkeep);
		}

		void IUnitStatsPanel<BattleExternalUnit>.PreUnload()
		{
			// Handles PreUnload with no earlier PostLoad, because a null array gives a count of
			// zero.
			int itemCount = singleStatsItems?.Length ?? 0;
			for (int i = 0; i < itemCount; i++)
			{
				singleStatsItems[i].Unbind();
			}
			singleStatsItems = null;
		}

		void IUnitStatsPanel<BattleExternalUnit>.RefreshStats(ref BattleExternalUnit battleExternalUnitInfo)
		{
			combatStrengthStatItem.Refresh(battleExternalUnitInfo.UnitCollectionGuid, battleExternalUnitInfo.UnitGuid, battleExternalUnitInfo.CombatStrength);
			// For example, base 100 and combat 80 count as weakened, which shows the inactive tag
			// and sets the first arrow flag true and the second false; equal values give the
			// opposite.
			bool isWeakened = battleExternalUnitInfo.BaseStrength > battleExternalUnitInfo.CombatStrength;
			combatStrengthStatItem.SetInactiveTag(isWeakened);
			combatStrengthStatItem.SetArrowVisibility(isWeakened, !isWeakened);
			veterancyStatItem.Refresh(battleExternalUnitInfo.UnitCollectionGuid, battleExternalUnitInfo.UnitGuid, battleExternalUnitInfo.VeterancyLevel);
			// When upkeep is hidden, its item is not refreshed and keeps its previous value.
			upkeepStatItem.UITransform.VisibleSelf = GameUtils.MilitaryForce.ShouldShowMoneyUpkeep(battleExternalUnitInfo.EmpireIndex);
			if (upkeepStatItem.UITransform.VisibleSelf)
			{
				upkeepStatItem.Refresh(battleExternalUnitInfo.UnitCollectionGuid, battleExternalUnitInfo.UnitGuid, battleExternalUnitInfo.Upkeep);
			}
		}
	}
}
