/*
 * Shows one side of a finished battle as four sections: spoils, losses in combat strength and
 * health, unit losses per unit class, and destroyed extensions. DoPostLoad must run first, because
 * it creates the pooled AftermathBreakdownItem rows from breakdownItemSample, and PreUnload drops
 * them. Refresh takes a whole battle group. Group-level numbers feed the statistics and extension
 * sections, while the unit losses and spoils come from the group's leader contender.
 * ComputeUnitLosses fills the shared unitLossesPerClass dictionary, which RefreshUnitLoss then
 * reads to lay out one row per class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Tooltips;
using Cyrotor.UI.Translations;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class BattleAftermathScreen_BreakdownSide : UIComponent
  {
    /// <summary>
    /// Maps each unit class to its count of dead units. ComputeUnitLosses clears and refills it on
    /// each refresh, and its entry count decides how many unit-loss rows are shown.
    /// </summary>
    Dictionary<StaticString, int> unitLossesPerClass = new Dictionary<StaticString, int>();

    [SerializeField]
    private AftermathBreakdownItem breakdownItemSample;

    [Header("Spoils")]
    [SerializeField]
    private UILabel spoilsLabel;

    [SerializeField]
    private BattleSpoilsTable spoilsTable;

    [SerializeField]
    private UILabel noSpoilLabel;

    [SerializeField]
    private UITransform spoilsWonGroup;

    [Header("Statistics")]
    [SerializeField]
    private UITransform statisticItemsGroup;

    /// <summary>
    /// Created and bound in DoPostLoad and set back to null in PreUnload. The same holds for the
    /// other NonSerialized item fields below.
    /// </summary>
    [NonSerialized]
    private AftermathBreakdownItem combatStrengthLoss;

    [NonSerialized]
    private AftermathBreakdownItem healthLoss;

    [SerializeField]
    private UILabel noStatisticLabel;

    [Header("Units")]
    [SerializeField]
    private UILabel numberOfUnitLossLabel;

    [SerializeField]
    private UILabel unitLossLabel;

    [SerializeField]
    private UITransform unitLossItemsGroup;

    /// <summary>
    /// Pool of unit-loss rows, one per unit class. RefreshUnitLoss grows it when there are more
    /// classes than rows.
    /// </summary>
    [NonSerialized]
    private AftermathBreakdownItem[] allUnitLossItems;

    [Header("Extensions")]
    [SerializeField]
    private UITransform extensionLossGroup;

    [SerializeField]
    private UILabel extensionLossLabel;

    [SerializeField]
    private UITransform extensionLossItemsGroup;

    [NonSerialized]
    private AftermathBreakdownItem extensionLossItem;

    public IEnumerator DoPostLoad()
    {
      // The spoils table finishes its own post-load before any rows are reserved here.
      yield return spoilsTable.DoPostLoad();

      // Indexing [0] and [1] below relies on the group holding at least the two reserved children.
      AftermathBreakdownItem[] statisticItems = ReserveBreakdownItems(statisticItemsGroup, 2);

      this.combatStrengthLoss = statisticItems[0];
      this.combatStrengthLoss.Bind(AftermathBreakdownItemType.CombatStrength);

      this.healthLoss = statisticItems[1];
      this.healthLoss.Bind(AftermathBreakdownItemType.Health);

      // Starts with ten rows without hiding any. RefreshUnitLoss sets visibility per row when it
      // binds them.
      unitLossItemsGroup.ReserveChildren(10, breakdownItemSample.transform);
      this.allUnitLossItems = unitLossItemsGroup.GetComponentsInChildren<AftermathBreakdownItem>();

      AftermathBreakdownItem[] extensionItems = ReserveBreakdownItems(extensionLossItemsGroup, 1);

      this.extensionLossItem = extensionItems[0];
      this.extensionLossItem.Bind(AftermathBreakdownItemType.ConstructibleCategory);
    }

    public void PreUnload()
    {
      this.combatStrengthLoss = null;
      this.healthLoss = null;
      this.allUnitLossItems = null;
      this.extensionLossItem = null;
    }

    public void Refresh(ref BattleGroupAftermathInfo aftermathGroupInfo)
    {
      // The side counts as local when the local empire's index is found among the group's
      // contenders. This picks between the "You" and "They" spoils texts.
      bool isLocalSide = aftermathGroupInfo.IndexOfContender(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex) >= 0;
      bool isWinner = aftermathGroupInfo.BattleResult == BattleResult.Success;

      RefreshStats(ref aftermathGroupInfo);
      RefreshExtensions(ref aftermathGroupInfo);

      // We display the party leader by default. The whole point is to display what it should make changes on us at the strategic level
      int leaderEmpireIndex = aftermathGroupInfo.LeaderEmpireIndex;
      int leaderIndex = aftermathGroupInfo.IndexOfContender(leaderEmpireIndex);
      // Taken by ref so the leader's contender info and its BattleSpoils are read in place rather
      // than copied.
      ref BattleContenderAftermathInfo leaderAftermathInfo = ref aftermathGroupInfo.BattleContenderAftermathInfos[leaderIndex];

      RefreshUnitLoss(ref leaderAftermathInfo);
      RefreshSpoils(ref leaderAftermathInfo.BattleSpoils, isLocalSide, isWinner);
    }

    /// <summary>
    /// Makes sure the group has count children cloned from breakdownItemSample and returns every
    /// AftermathBreakdownItem under it. Children past count, for example ones left from an earlier
    /// reserve, are hidden. With count 2 and three existing children, the result has three items
    /// and the third is hidden.
    /// </summary>
    private AftermathBreakdownItem[] ReserveBreakdownItems(UITransform group, int count)
    {
      group.ReserveChildren(count, breakdownItemSample.transform);
      AftermathBreakdownItem[] result = group.GetComponentsInChildren<AftermathBreakdownItem>();
      int itemsCount = result?.Length ?? 0;

      for (int i = 0; i < itemsCount; i++)
      {
        result[i].UITransform.VisibleSelf = i < count;
      }

      return result;
    }

    private void RefreshSpoils(ref BattleSpoils spoils, bool isLocalSide, bool isWinner)
    {
      bool hasSpoils = spoils.HasAnySpoilsOfWar;

      this.noSpoilLabel.UITransform.VisibleSelf = !hasSpoils;
      this.spoilsTable.UITransform.VisibleSelf = hasSpoils;

      // The "won" group appears only when there are spoils and this side won. A losing side with
      // spoils still shows the table.
      this.spoilsWonGroup.VisibleSelf = hasSpoils && isWinner;

      if (hasSpoils)
      {
        this.spoilsTable.Refresh(ref spoils);
      }

      // Four texts come from the two flags. A local winner gets "YouEarned", and a non-local loser
      // gets "TheyMissed".
      if (isLocalSide)
      {
        this.spoilsLabel.Text = isWinner ? "%BattleAftermathScreenSpoilsYouEarned" : "%BattleAftermathScreenSpoilsYouMissed";
      }
      else
      {
        this.spoilsLabel.Text = isWinner ? "%BattleAftermathScreenSpoilsTheyEarned" : "%BattleAftermathScreenSpoilsTheyMissed";
      }
    }

    private void RefreshStats(ref BattleGroupAftermathInfo groupInfo)
    {
      bool hasStats = false;

      // UpdateVisibility decides from the before and after values whether the row is shown.
      // Refresh runs only for a shown row, and any shown row marks the section as having stats.
      if (combatStrengthLoss.UpdateVisibility(groupInfo.CombatStrengthBeforeBattle, groupInfo.CombatStrengthAfterBattle))
      {
        combatStrengthLoss.Refresh(groupInfo.CombatStrengthBeforeBattle, groupInfo.CombatStrengthAfterBattle);
        hasStats = true;
      }

      if (healthLoss.UpdateVisibility(groupInfo.HealthRatioBeforeBattle, groupInfo.HealthRatioAfterBattle))
      {
        healthLoss.Refresh(groupInfo.HealthRatioBeforeBattle, groupInfo.HealthRatioAfterBattle);
        hasStats = true;
      }

      // When neither row is shown, the group is hidden and the "no statistic" label takes its
      // place.
      this.statisticItemsGroup.VisibleSelf = hasStats;
      this.noStatisticLabel.UITransform.VisibleSelf = !hasStats;
    }

    private void RefreshUnitLoss(ref BattleContenderAftermathInfo contenderInfo)
    {
      // Returns the total number of dead units that were counted and refills unitLossesPerClass as
      // a side effect. It must run before the class count is read on the next line.
      int unitLossCount = ComputeUnitLosses(ref contenderInfo);
      int unitLossClassCount = unitLossesPerClass.Count;

      // Shows the total across all classes, for example 4 when one class lost 3 units and another
      // lost 1, while the rows show the per-class numbers.
      this.numberOfUnitLossLabel.Text = unitLossCount.ToString();
      this.unitLossLabel.Text = TextUtils.Localize("%BattleAftermathScreenUnitsLostTitle", unitLossCount);

      bool hasUnitLosses = unitLossClassCount > 0;
      // When no class has losses, only the group is hidden. The rows keep their previous
      // visibility.
      this.unitLossItemsGroup.VisibleSelf = hasUnitLosses;

      if (hasUnitLosses)
      {
        int index = 0;
        int poolSize = allUnitLossItems?.Length ?? 0;

        // Grows the pool when there are more classes than rows. With 12 classes and 10 rows, it
        // reserves 12 children and re-reads the array, so index never runs past the pool.
        if (poolSize < unitLossClassCount)
        {
          unitLossItemsGroup.ReserveChildren(unitLossClassCount, breakdownItemSample.transform);
          allUnitLossItems = unitLossItemsGroup.GetComponentsInChildren<AftermathBreakdownItem>();
          poolSize = allUnitLossItems.Length;
        }

        // One row per class, in the dictionary's enumeration order. Each row is rebound to that
        // class's UI mapper and given the class's loss count.
        foreach (var unitLossClass in unitLossesPerClass)
        {
          AftermathBreakdownItem unitLoss = allUnitLossItems[index++];
          UIMapper unitClassMapper = DataUtils.GetUIMapper(unitLossClass.Key);
          unitLoss.Bind(AftermathBreakdownItemType.UnitClass, unitClassMapper);
          unitLoss.Refresh(unitLossClass.Value);
          unitLoss.UITransform.VisibleSelf = true;
        }

        // Hides the rows left over after the last class. With 3 classes in a pool of 10, rows 3 to
        // 9 are hidden.
        for (; index < poolSize; index++)
        {
          allUnitLossItems[index].UITransform.VisibleSelf = false;
        }
      }
    }

    private int ComputeUnitLosses(ref BattleContenderAftermathInfo contenderInfo)
    {
      int result = 0;

      // Cleared first so that losses from the previous refresh do not carry over.
      unitLossesPerClass.Clear();

      int participantInfosLength = contenderInfo.ParticipantAftermathInfos?.Length ?? 0;

      for (int j = 0; j < participantInfosLength; j++)
      {
        ref ParticipantAftermathInfo participantInfo = ref contenderInfo.ParticipantAftermathInfos[j];
        int unitInfosLength = participantInfo.BattleUnitAftermathInfos?.Length ?? 0;

        for (int k = 0; k < unitInfosLength; k++)
        {
          ref BattleUnitAftermathInfo unitInfo = ref participantInfo.BattleUnitAftermathInfos[k];
          // Only dead units are counted. Units whose definition cannot be resolved, or whose class
          // name is null or empty, are skipped and left out of the total as well, so the result
          // always equals the sum of the dictionary values.
          if (unitInfo.IsDead == true)
          {
            UnitDefinition unitDefinition = GameUtils.GetConstructibleDefinition<UnitDefinition>(unitInfo.UnitDefinitionName);
            if (unitDefinition == null)
            {
              continue;
            }

            StaticString unitClass = unitDefinition.UnitClassName;
            if (StaticString.IsNullOrEmpty(unitClass))
            {
              continue;
            }

            int existingLossNumber = 0;

            // The first dead unit of a class adds an entry with 1, and each later one raises that
            // entry by one.
            if (unitLossesPerClass.TryGetValue(unitClass, out existingLossNumber))
            {
              unitLossesPerClass[unitClass] = existingLossNumber + 1;
            }
            else
            {
              unitLossesPerClass.Add(unitClass, 1);
            }

            result += 1;
          }
        }
      }

      return result;
    }

    private void RefreshExtensions(ref BattleGroupAftermathInfo groupInfo)
    {
      // The whole extension section is hidden when no extension was destroyed. In that case the
      // label and item keep their earlier values.
      bool hasExtensions = groupInfo.NumberOfDestroyedExtensions > 0;

      this.extensionLossGroup.VisibleSelf = hasExtensions;

      if (hasExtensions)
      {
        this.extensionLossLabel.Text = TextUtils.Localize("%BattleAftermathScreenExtensionsLostTitle", groupInfo.NumberOfDestroyedExtensions);
        extensionLossItem.Refresh(groupInfo.NumberOfDestroyedExtensions);
      }
    }
  }
}
