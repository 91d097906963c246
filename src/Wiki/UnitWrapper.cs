/*
 * Describes units for the wiki on top of ConstructibleWrapper. Obsolete units are marked invalid.
 * Other units get their movement speed, unit class and specialty texts, a class image, a localized
 * unit type chosen by spawn type, family tree relations and, last, descriptor-derived values. Unit
 * class and unit type texts are saved as translation values as they are read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Cyrotor.Framework;
using Cyrotor.UI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki
{
  public class UnitWrapper : ConstructibleWrapper<UnitDefinition>
  {
    public override string[] MediaKeys => mediaKeys;

    static string[] mediaKeys = new string[] { "Small", "Tooltip", "Picto" };
    /// <summary>
    /// Indexed by the integer value of UnitSpawnType, so every spawn type used must map to one of
    /// these four entries, in this order.
    /// </summary>
    static StaticString[] unitTypeNames = new StaticString[]{
      "LandUnitDefinition",
      "NavalUnitDefinition",
      "AirUnitDefinition",
      "MissileUnitDefinition"};

    public override void SetContract(UnitDefinition unit)
    {
      base.SetContract(unit);
      this.IsValid = true;
      // Checked after the base contract, so an obsolete unit keeps the base entries but gets no
      // unit-specific ones.
      if (unit.IsObsolete)
      {
        this.IsValid = false;
        return;
      }
      this.ParentTitle = "Units";
      
      this.Characteristics.Add("BaseMovementSpeed", unit.BaseMovementSpeed.ToString());

      UIMapper unitclassUIMapper;
      string unitClass_Title = string.Empty;
      string unitclass_Description = string.Empty;
      if (UIMappersHelper.TryGetValue(unit.UnitClass.ElementName, out unitclassUIMapper))
      {
        unitClass_Title = unitclassUIMapper.Title;
        unitclass_Description = unitclassUIMapper.Description;
        UIMappersHelper.SaveTranslationValue(unitClass_Title);
        UIMappersHelper.SaveTranslationValue(unitclass_Description);
        // Adds the class's "Small" image next to the unit's own media, under a name built from
        // "UnitClass_" and the class element name.
        UIMappersHelper.TryGetpathAndNameForImageKey(unitclassUIMapper, "Small", $"UnitClass_{unit.UnitClass.ElementName}", out string path, out string name);
        MediaPaths.Add(path);
        MediasName.Add(name);
      }
      this.Characteristics.Add("UnitClass", unit.UnitClass.ElementName.ToString());
      this.Characteristics.Add("UnitClass_Title", unitClass_Title);
      this.Characteristics.Add("UnitClass_Description", unitclass_Description);

      string unitSpecialty_Description = string.Empty;
      string unitSpecialty_Title = string.Empty;
      // The lookup is skipped for units without a specialty, which leaves both specialty texts
      // empty.
      if (!string.IsNullOrEmpty(unit.UnitSpecialty.ElementName.ToString()))
      {
        UIMappersHelper.TryGetDescriptionAndTitle(unit.UnitSpecialty.ElementName, out unitSpecialty_Title, out unitSpecialty_Description);
      }

      this.Characteristics.Add("UnitSpecialty", unit.UnitSpecialty.ElementName.ToString());
      this.Characteristics.Add("UnitSpecialty_Title", unitSpecialty_Title);
      this.Characteristics.Add("UnitSpecialty_Description", unitSpecialty_Description);

      IDatabase<CostModifierTargetMapper> costModifierTargetMapperDb = Databases.GetDatabase<CostModifierTargetMapper>(false);
      CostModifierTargetMapper costModifierTargetMapper = null;
      UnitSpawnType spawnType = unit.SpawnType;
      // Naval transports always use the naval entry, whatever their own spawn type.
      if(unit is NavalTransportDefinition)
        spawnType = UnitSpawnType.Naval;
      costModifierTargetMapperDb.TryGetValue(unitTypeNames[(int)spawnType], out costModifierTargetMapper);

      UIMappersHelper.SaveTranslationValue(costModifierTargetMapper.Localization);

      this.Characteristics.Add("UnitType", costModifierTargetMapper.Localization);
      //others lasts
      SetUnitTreeCharacteristics(unit);
      // Runs last, after every fixed key is already in place, and receives the same dictionary.
      DescriptorHelper.Evaluate(unit, this.Characteristics);
    }

    /// <summary>
    /// Adds the siblings and the replaced-by units as JSON arrays of titles. It adds single titles
    /// for the replaced unit and for the previous and next units, which are looked up by family and
    /// level.
    /// </summary>
    private void SetUnitTreeCharacteristics(UnitDefinition unit)
    {
      //siblings
      List<string> workingLlist = UnitFamilyHelper.GetSiblingsUnit(unit).Select<UnitDefinition, string>(new System.Func<UnitDefinition, string>(TitleHelper.GetTitle)).ToList<string>();
      this.Characteristics.Add("Siblings", ContractWrapper<UnitDefinition>.ListToString(workingLlist));
      //replace
      this.Characteristics.Add("Replace", TitleHelper.GetTitle(UnitFamilyHelper.GetReplacingUnit(unit)));
      //replaced by
      workingLlist = UnitFamilyHelper.GetReplacedByUnit(unit).Select<UnitDefinition, string>(new System.Func<UnitDefinition, string>(TitleHelper.GetTitle)).ToList<string>();
      this.Characteristics.Add("ReplacedBy", ContractWrapper<UnitDefinition>.ListToString(workingLlist));
      //previous
      this.Characteristics.Add("Previous", TitleHelper.GetTitle(
        UnitFamilyHelper.GetPreviousUnit(unit.SerializableFamily, unit.Level)));
      //next
      this.Characteristics.Add("Next", TitleHelper.GetTitle(
        UnitFamilyHelper.GetNextUnit(unit.SerializableFamily, unit.Level)));
    }
  }
}
