/*
 * Describes national projects for the wiki on top of EmpireWideConstructionWrapper. Obsolete or
 * hidden projects, and projects whose family has no UI mapper text, are marked invalid. The rest
 * get the family texts, the level, the next project's title, the RPN-derived exclusion radius and
 * additional cost, the unlocks and the narrative events they trigger. One static list is reused to
 * build both list entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki
{
  /// <summary>
  /// Data representation of a national project for wiki
  /// </summary>
  public class NationalProjectWrapper : EmpireWideConstructionWrapper<NationalProjectDefinition>
  {
    static List<string> workingList = new List<string>{};

    public override void SetContract(NationalProjectDefinition project)
    {
      base.SetContract(project);
      this.ParentTitle = "NationalProjects";
      // The flags are reset after the base call, so the project counts as valid and not ignored
      // unless the checks below decide otherwise.
      this.IsValid = true;
      this.Ignore = false;
      this.IsValid = true;
      if (project.IsObsolete || project.Hidden)
      {
        this.IsValid = false;
        return;
      }
      this.Characteristics.Add("NationalProjectFamily", project.SerializableFamily);
      // NationalProjectFamily has already been added when this lookup fails, so an invalid
      // contract still keeps that entry.
      if (!UIMappersHelper.TryGetDescriptionAndTitle(project.Family, out string projectFamilyTitle, out string projectFamilyDescription))
      {
        this.IsValid = false;
        return;
      }
      this.Characteristics.Add("NationalProjectFamily_Title", projectFamilyTitle);
      this.Characteristics.Add("NationalProjectFamily_Description", projectFamilyDescription);
      this.Characteristics.Add("NationalProjectLevel", project.NationalProjectLevel.ToString());
      this.Characteristics.Add("NextProject", TitleHelper.GetTitle<ConstructibleDefinition>(project.NextProject.ElementName));
      RpnHelper.GetRpnFromKey(new StaticString(project.ExclusionRadiusRpnReference.ElementName.ToString()));
      this.Characteristics.Add("ExclusionRadius", RpnHelper.GetRpnFromKey(project.ExclusionRadiusRpnReference.ElementName));
      this.Characteristics.Add("AdditionalCost", RpnHelper.GetRpnFromKey(project.AdditionalCostRpnReference.ElementName));
      /// <summary>
      /// Fill unlock collections
      /// </summary>
      workingList.Clear();
      // Appends the unlock titles into the shared list, which was just cleared.
      SimulationEventEffectHelper.GetUnlock(project.Effects, ref workingList);
      this.Characteristics.Add("Unlocks", ContractWrapper<NationalProjectDefinition>.ListToString(workingList));
      //simulation event effects
      workingList.Clear();
      // Only effects that trigger a national project narrative event count, each one adding that
      // event's title.
      foreach (SimulationEventEffect item in project.Effects)
      {
        if (item is SimulationEventEffect_TriggerNationalProjectNarrativeEvent simulationEventEffect_TriggerNationalProjectNarrativeEvent)
          workingList.Add(TitleHelper.GetTitle<NarrativeEventDefinition>(simulationEventEffect_TriggerNationalProjectNarrativeEvent.NarrativeEvent));
      }
      this.Characteristics.Add("NarrativeEventTriggered", ContractWrapper<NationalProjectDefinition>.ListToString(workingList));
    }
  }
}
