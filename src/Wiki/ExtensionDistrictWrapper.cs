/*
 * Describes extension districts for the wiki on top of DistrictWrapper. After the base contract,
 * SetContract marks wonders, repeatables and national projects as ignored. It then records the
 * district flags, the exploitation rule's terrain, neighbour and river prerequisites, the titles
 * of the exploited FIMS resources and the exploited resource deposit as Characteristics entries.
 * TryGetExploitedResourceDeposit is a public static lookup that SetContract also uses. It loads
 * the point-of-interest database once and keeps it in a static field. A static working list is
 * reused across calls and cleared before each use.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using Cyrotor.EGS;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Wiki.Helpers;
using Cyrotor.UI;

namespace Cyrotor.Mercury.Wiki
{
  /// <summary>
  /// Representation of an extension district for wiki
  /// </summary>
  public class ExtensionDistrictWrapper<T> : DistrictWrapper<T> where T : ExtensionDistrictDefinition
  {
    static List<string> prototypeList;
    /// <summary>
    /// Only the "Small" image is collected as media for these districts.
    /// </summary>
    public override string[] MediaKeys => mediaKeys;
    static string[] mediaKeys = new string[] { "Small" };
    /// <summary>
    /// Lit of fims exploited.
    /// </summary>
    static List<string> workingFimsExploited = new List<string>();
    /// <summary>
    /// Mapping between fims and resources
    /// </summary>
    static StaticString[] fimsToResourceMapper = new StaticString[]{ "ResourceFood", "ResourceIndustry", "ResourceMoney",
      "ResourceScience", "ResourcePublicOrder", "ResourceFaith", "ResourceInfluence"};
    /// <summary>
    /// PointOfInterest database
    /// </summary>
    static IDatabase<PointOfInterestDefinition> pointOfInterestDatabase;

    /// <summary>
    /// Returns true only when the district extracts a resource, its point-of-interest prerequisite
    /// is OneOf with exactly one name, and that name resolves to a ResourceDepositDefinition. Every
    /// other path returns false and leaves resourceDeposit null.
    /// </summary>
    public static bool TryGetExploitedResourceDeposit(ExtensionDistrictDefinition extensionDistrictDefinition, out ResourceDepositDefinition resourceDeposit)
    {
      resourceDeposit = null;
      if (!extensionDistrictDefinition.ExtractResource)
      {
        return false;
      }
      if (extensionDistrictDefinition.PointOfInterestPrerequisite.Constraint != PointOfInterestPrerequisite.POIConstraint.OneOf)
      {
        return false;
      }
      if (extensionDistrictDefinition.PointOfInterestPrerequisite.PointOfInterestNames.Length != 1)
      {
        return false;
      }
      StaticString name = extensionDistrictDefinition.PointOfInterestPrerequisite.PointOfInterestNames[0];
      // The database is loaded on the first call, and later calls reuse the cached reference.
      if (pointOfInterestDatabase == null)
      {
        pointOfInterestDatabase = Databases.GetDatabase<PointOfInterestDefinition>(false);
      }
      PointOfInterestDefinition pointOfInterestDefinition;
      if (!pointOfInterestDatabase.TryGetValue(name, out pointOfInterestDefinition))
      {
        return false;
      }
      resourceDeposit = pointOfInterestDefinition as ResourceDepositDefinition;
      // The casts make this comparison use UnityEngine.Object equality, so a failed "as" cast
      // returns false.
      return (Object)resourceDeposit != (Object)null;
    }

    public override void SetContract(T extension)
    {
      base.SetContract(extension);
      this.ParentTitle = "ExtensionDistrictDefinitions";
      // These kinds are still fully described, but they are flagged Ignore for the caller.
      if (extension is ArtificialWonderDefinition || extension is RepeatableDefinition || extension is NationalProjectDefinition)
      {
        this.Ignore = true;
      }
      this.Characteristics.Add("ExtractResource", extension.ExtractResource.ToString());
      this.Characteristics.Add("IsWondrous", extension.IsWondrous.ToString());
      this.Characteristics.Add("WondrousResourceType", extension.WondrousResourceType.ToString());
      this.Characteristics.Add("AllowShipping", extension.AllowShipping.ToString());
      this.Characteristics.Add("UnitSpawnType", extension.UnitSpawnType.ToString());
      this.Characteristics.Add("ProvidesSecondaryRoad", extension.ProvidesSecondaryRoad.ToString());
      this.Characteristics.Add("ProvidesRail", extension.ProvidesRail.ToString());

      ExploitationRuleDefinition exploitationRuleDefinition = extension.ExploitationRuleReference.GetDatatableElement<ExploitationRuleDefinition>();
      string neighbourOperatorValue = string.Empty;
      string neighbourTypeValues = string.Empty;
      string terrainOperatorValue = string.Empty;
      string terrainTypeValues = string.Empty;
      string riverOperatorValue = string.Empty;
      // The list is static and shared between calls; clearing it keeps the previous district's
      // titles out of this one.
      workingFimsExploited.Clear();
      // Without an exploitation rule, the five prerequisite entries stay empty strings and
      // ExploitedFims serializes as "[]".
      if (exploitationRuleDefinition)
      {
        neighbourOperatorValue = exploitationRuleDefinition.NeighbourTerrainPrerequisite.Constraint.ToString();
        neighbourTypeValues = ListToString(exploitationRuleDefinition.NeighbourTerrainPrerequisite.TerrainTypes);
        terrainOperatorValue = exploitationRuleDefinition.TerrainPrerequisite.Constraint.ToString();
        terrainTypeValues = ListToString(exploitationRuleDefinition.TerrainPrerequisite.TerrainTypes);

        riverOperatorValue = exploitationRuleDefinition.RiverPrerequisite.Constraint.ToString();
        //ExploitedFims
        if ((exploitationRuleDefinition.ExploitedFIMS & ExploitedFIMSFlags.Food) != 0)
        {
          // Each set flag adds the localized title of its resource key and discards the
          // description. For example, Food and Science set together give two titles, in that
          // order.
          UIMappersHelper.TryGetDescriptionAndTitle(fimsToResourceMapper[0], out string title, out string _);
          workingFimsExploited.Add(title);
        }
        if ((exploitationRuleDefinition.ExploitedFIMS & ExploitedFIMSFlags.Industry) != 0)
        {
          UIMappersHelper.TryGetDescriptionAndTitle(fimsToResourceMapper[1], out string title, out string _);
          workingFimsExploited.Add(title);
        }
        if ((exploitationRuleDefinition.ExploitedFIMS & ExploitedFIMSFlags.Money) != 0)
        {
          UIMappersHelper.TryGetDescriptionAndTitle(fimsToResourceMapper[2], out string title, out string _);
          workingFimsExploited.Add(title);
        }
        if ((exploitationRuleDefinition.ExploitedFIMS & ExploitedFIMSFlags.Science) != 0)
        {
          UIMappersHelper.TryGetDescriptionAndTitle(fimsToResourceMapper[3], out string title, out string _);
          workingFimsExploited.Add(title);
        }
      }
      // ListToString serializes the list right away, so clearing the shared list on the next call
      // does not change this entry.
      this.Characteristics.Add("ExploitedFims", ListToString(workingFimsExploited));
      this.Characteristics.Add("ExploitationPrerequisite_Neighbour_Operator", neighbourOperatorValue);
      this.Characteristics.Add("ExploitationPrerequisite_Neighbour_Type", neighbourTypeValues);
      this.Characteristics.Add("ExploitationPrerequisite_Terrain_Operator", terrainOperatorValue);
      this.Characteristics.Add("ExploitationPrerequisite_Terrain_Type", terrainTypeValues);
      this.Characteristics.Add("ExploitationPrerequisite_River", riverOperatorValue);
      bool isColonialDistrict = extension is ColonialDistrictDefinition;
      this.Characteristics.Add("IsColonialDistrict", isColonialDistrict.ToString());
      string exploitedResource = string.Empty;
      // The entry stays an empty string unless exactly one resource deposit is exploited.
      if (TryGetExploitedResourceDeposit(extension, out ResourceDepositDefinition resourceDepositDefinition))
        exploitedResource = TitleHelper.GetTitle(resourceDepositDefinition);

      this.Characteristics.Add("ExploitedResource", exploitedResource);
    }
  }
}
