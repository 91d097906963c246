/*
 * Describes a faction trait for the wiki. Hidden traits are marked invalid. Other traits get the
 * prehistoric flag, translated effects, and the faction and era that own the trait, which are
 * found by scanning the faction database. Only the "Picto" image is collected.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Wiki.Helpers;

namespace Cyrotor.Mercury.Wiki
{
  /// <summary>
  /// Data representation of a trait for wiki
  /// </summary>
  public class FactionTraitWrapper : ContractWrapper<FactionTrait>
  {
    public override string[] MediaKeys => mediaKeys;

    static string[] mediaKeys = new string[] { "Picto" };
    
    public override void SetContract(FactionTrait trait)
    {
      base.SetContract(trait);
      this.ParentTitle = "FactionTraits";
      // Returns right after the base contract, so a hidden trait gets no added entries; as a
      // result, IsHidden below is always "False".
      if (trait.Hidden)
      {
        this.IsValid = false;
        return;
      }
      this.Characteristics.Add("IsPrehistoric", trait.IsPrehistoric.ToString());
      this.Characteristics.Add("IsHidden", trait.Hidden.ToString());
      //simulation event effects
      string[] output = SimulationEventEffectHelper.Translate(trait.SimulationEventEffects);
      this.Characteristics.Add("Effects", ContractWrapper<FactionTrait>.ListToString(output));

      string faction = string.Empty;
      string era = string.Empty;
      IDatabase<FactionDefinition> factionDatabase = Databases.GetDatabase<FactionDefinition>(false);
      // Stays -1 unless the trait is found among a faction's legacy references.
      int starTier = -1;
      // Stops at the first faction that lists the trait. Within each faction, regular references
      // are checked before legacy ones, and a regular match sets the faction and era but not the
      // era index.
      foreach (FactionDefinition item in factionDatabase)
      {
        bool found = false;
        foreach (DatatableElementReference traitReference in item.TraitReferences)
        {
          if(traitReference.ElementName == trait.Name)
          {
            faction = TitleHelper.GetTitle(item);
            found = true;
            if(item.EraDefinition)
              era = item.EraDefinition.Name.ToString();
            break;
          }
        }
        if(found) break;
        foreach (DatatableElementReference traitReference in item.LegacyTraitReferences)
        {
          if(traitReference.ElementName == trait.Name)
          {
            faction = TitleHelper.GetTitle(item);
            if(item.EraDefinition)
              era = item.EraDefinition.Name.ToString();
            starTier = item.EraIndex;
            found = true;
            break;
          }
        }
        if(found) break;
      }
      this.Characteristics.Add("Faction", faction);
      // The era stays empty when no faction owns the trait or the owning faction has no era
      // definition.
      this.Characteristics.Add("EraReference", UIMappersHelper.GetEraReferenceName(era));
      this.Characteristics.Add("EraIndex", starTier.ToString());
      this.Characteristics.Add("TraitOrientation", string.Empty);
    }
  }
}
