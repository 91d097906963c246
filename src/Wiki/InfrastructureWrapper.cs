/*
 * Describes settlement improvements for the wiki on top of ConstructibleWrapper. It adds the
 * family that holds the improvement at its level, along with that family's localized title and
 * description. The family database is fetched into a static field on first use and reused
 * afterwards.
 */
using UnityEngine;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki
{
  public class InfrastructureWrapper : ConstructibleWrapper<SettlementImprovementDefinition>
  {
    public override string[] MediaKeys => mediaKeys;

    static string[] mediaKeys = new string[] { "Small" };

    /// <summary>
    /// SettlementImprovementFamily database.
    /// </summary>
    private static IDatabase<SettlementImprovementFamilyDefinition> settlementImprovementFamilyDatabase;

    public override void SetContract(SettlementImprovementDefinition infrastructure)
    {
      base.SetContract(infrastructure);
      if (settlementImprovementFamilyDatabase == null)
      {
        settlementImprovementFamilyDatabase = Databases.GetDatabase<SettlementImprovementFamilyDefinition>(false);
      }
      this.ParentTitle = "Infrastructure";

      // This is StaticString.Empty when no family holds this exact definition.
      StaticString family = GetFamilyName(infrastructure);

      this.Characteristics.Add("Family_Ref", TitleHelper.GetTitle<SettlementImprovementFamilyDefinition>(family));
      UIMappersHelper.TryGetDescriptionAndTitle(family, out string familyTitle, out string familyDescription);
      this.Characteristics.Add("FamilyTitle", familyTitle);
      this.Characteristics.Add("FamilyDescription", familyDescription);
    }

    /// <summary>
    /// Scans only families with more levels than the improvement's level; for example, level 2
    /// needs a LevelCount of at least 3. It compares that level's constructibles by
    /// UnityEngine.Object equality and returns the name of the first family that matches.
    /// </summary>
    private StaticString GetFamilyName(SettlementImprovementDefinition infrastructure)
    {
      foreach (var element in settlementImprovementFamilyDatabase)
      {
        if (element.LevelCount > infrastructure.Level)
        {
          foreach (var item in element.ConstructiblesByLevel[infrastructure.Level].Elements)
          {
            if ((Object)item == (Object)infrastructure)
            {
              return element.Name;
            }
          }
        }
      }
      return StaticString.Empty;
    }
  }
}
