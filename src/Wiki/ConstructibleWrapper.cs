using System;
using System.Collections.Generic;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Prerequisites;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Effects;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using static Cyrotor.Mercury.UI.Utils;
using Cyrotor.Mercury.Wiki.Helpers;
using Cyrotor.UI;
using System.Text;
using System.Linq;

namespace Cyrotor.Mercury.Wiki
{
    /// <summary>
    /// Fills the wiki characteristics of any buildable definition. The static fields below are
    /// shared by every closed generic type built from this class, one set per T, and are not
    /// guarded for concurrent use.
    /// </summary>
    public class ConstructibleWrapper<T> : ContractWrapper<T>
        where T : ConstructibleDefinition
    {
        private static Dictionary<ResourceType, ResourceDepositDefinition> resourcesCached;
        private static IEffectMapperService effectMapperService;
        private static StringBuilder stringBuilder = new StringBuilder(4096);
        private static EffectEvaluation effectEvaluation;
        private static LocalizedCostModifierLineCollection costModifiersEvaluation;
        public static string GetResourceTitle(ResourceType resourceType)
        {
            // The lookup is built once, on first call, and never refreshed. ToDictionary throws if
            // two deposit definitions share a resource type.
            if (resourcesCached == null)
            {
                resourcesCached = Databases.GetDatabase<PointOfInterestDefinition>(false).GetValues()
                    .Where(p => p is ResourceDepositDefinition)
                    .ToDictionary(k => ((ResourceDepositDefinition)k).ResourceDefinition.ResourceType,
                    v => (ResourceDepositDefinition)v);
            }

            // Throws KeyNotFoundException for a resource type that has no deposit definition.
            return TitleHelper.GetTitle(resourcesCached[resourceType]);
        }

        public override void SetContract(T constructible)
        {
            // The base contract is set first so the entries added here go into characteristics it
            // has already prepared.
            base.SetContract(constructible);
            // Obsolete or hidden items are still filled in, only flagged invalid, so a caller can
            // skip them.
            if (constructible.IsObsolete || constructible.Hidden)
            {
                IsValid = false;
            }
            ParentTitle = nameof(ConstructibleDefinition);

            if (effectMapperService == null)
            {
                effectMapperService = Services.GetService<IEffectMapperService>();
            }

            // The cost entries store the formula found through the referenced RPN definition, not
            // an evaluated number.
            Characteristics.Add("ProductionCostDefinition", RpnHelper.GetRpnFromKey(new StaticString(constructible.ProductionCostDefinition.RpnDefinitionReference.XmlSerializableElementName)));
            Characteristics.Add("PopulationInstantCostDefinition", constructible.PopulationInstantCostDefinition.Constant.ToString());
            Characteristics.Add("FactionPrerequisite_Factions", ListToString<StaticString>(constructible.FactionPrerequisite.FactionNames.ToList()));
            Characteristics.Add("FactionPrerequisite_Operator", constructible.FactionPrerequisite.Operator.ToString());
            Characteristics.Add("Level", constructible.Level.ToString());
            Characteristics.Add("MoneyInstantCostDefinition", RpnHelper.GetRpnFromKey(new StaticString(constructible.MoneyInstantCostDefinition.RpnDefinitionReference.XmlSerializableElementName)));
            Characteristics.Add("InfluenceInstantCostDefinition", RpnHelper.GetRpnFromKey(new StaticString(constructible.InfluenceInstantCostDefinition.RpnDefinitionReference.XmlSerializableElementName)));
            Characteristics.Add("Name", constructible.Name.ToString());
            Characteristics.Add("SerializableFamily", constructible.SerializableFamily);
            Characteristics.Add("SettlementStatusPrerequisite_CampConstraint", constructible.SettlementStatusPrerequisite.CampConstraint.ToString());
            Characteristics.Add("SettlementStatusPrerequisite_CityConstraint", constructible.SettlementStatusPrerequisite.CityConstraint.ToString());
            Characteristics.Add("Unicity", constructible.Unicity.ToString());
            Characteristics.Add("ConstructibleType", constructible.ConstructibleType.ToString());
            UIMapper enumUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(constructible.Category);
            string constructibleCategory = constructible.Category.ToString();
            // Falls back to the raw enum name when no UI mapper exists for the category.
            if (enumUIMapper != null)
            {
                UIMappersHelper.SaveTranslationValue(enumUIMapper.Title);
                constructibleCategory = enumUIMapper.Title;
            }
            Characteristics.Add("ConstructibleCategory", constructibleCategory);
            Characteristics.Add("DLCPrerequisite", constructible.DLCPrerequisite.DownloadableContent.ToString());

            List<string> resType = new List<string>();
            List<string> resValue = new List<string>();
            List<string> resources = new List<string>();
            // The three lists grow in step, so index i in each describes the same prerequisite.
            foreach (ResourceAccessPrerequisite res in constructible.ResourceAccessPrerequisites)
            {
                resType.Add(res.ConstantType.ToString());
                resValue.Add(res.ConstantValue.ToString());
                resources.Add(GetResourceTitle(res.Resource));
            }

            Characteristics.Add("ResourceAccessPrerequisites_Types", ListToString<string>(resType));
            Characteristics.Add("ResourceAccessPrerequisites_Constants", ListToString<string>(resValue));
            Characteristics.Add("ResourceAccessPrerequisites_Resources", ListToString<string>(resources));

            // Both evaluation objects are static and passed by ref, so each call overwrites the
            // results of the previous item.
            SimulationEvaluatorHelper.Evaluate(constructible, ref effectEvaluation, ref costModifiersEvaluation);

            List<string> descriptions = new List<string>();
            if (effectEvaluation.EffectCount > 0 || effectEvaluation.SimpleEffectsCount > 0)
            {
                // The shared builder must be empty here; it is cleared after each use so effect
                // text does not leak into the cost-modifier text or the next item.
                effectEvaluation.BuildEffectsString(stringBuilder);
                var ss = stringBuilder.ToString().Split('\n');
                for (int i = 0; i < ss.Length; i++)
                {
                    string s = ss[i];
                    // One translation key per text line, for example "%Name_Effect_0",
                    // "%Name_Effect_1". A trailing newline leaves an empty last line that still
                    // gets a key.
                    string key = $"%{constructible.Name}_Effect_{i}";
                    UIMappersHelper.SaveTranslationValue(key, s);
                    descriptions.Add(key);
                }
                stringBuilder.Clear();
            }

            Characteristics.Add("Effects", ListToString<string>(descriptions));

            // The same list is reused for cost modifiers, so it is cleared after the effects have
            // been written.
            descriptions.Clear();
            if (costModifiersEvaluation.CostModifierCount > 0)
            {
                costModifiersEvaluation.BuildCostModifiersString(stringBuilder);
                var ss = stringBuilder.ToString().Split('\n');
                for (int i = 0; i < ss.Length; i++)
                {
                    string s = ss[i];
                    string key = $"%{constructible.Name}_CostModifier_{i}";
                    UIMappersHelper.SaveTranslationValue(key, s);
                    descriptions.Add(key);
                }
                stringBuilder.Clear();
            }

            Characteristics.Add("CostModifier", ListToString<string>(descriptions));

            string eraReference;
            int eraIndex;
            string unlockedBy;
            SetUnlockCharacteristics(constructible, out eraReference, out eraIndex, out unlockedBy);
            Characteristics.Add("EraReference", UIMappersHelper.GetEraReferenceName(eraReference));
            Characteristics.Add("EraIndex", eraIndex.ToString());
            Characteristics.Add("UnlockedBy", unlockedBy);
        }

        /// <summary>
        /// Returns the first technology in database order whose unlock effects name this item;
        /// later matches are ignored.
        /// </summary>
        private static TechnologyDefinition FindTechUnlockingConstructible(ConstructibleDefinition constructible)
        {
            foreach (TechnologyDefinition techDef in Databases.GetDatabase<TechnologyDefinition>(false))
            {
                if (FindEventUnlockingConstructible(constructible, techDef) != null)
                {
                    return techDef;
                }
            }
            return null;
        }

        private static CivicDefinition FindCivicUnlockingConstructible(ConstructibleDefinition constructible)
        {
            foreach (CivicDefinition civicDef in Databases.GetDatabase<CivicDefinition>(false))
            {
                if (FindEventUnlockingConstructible(constructible, civicDef) != null)
                {
                    return civicDef;
                }
            }
            return null;
        }

        /// <summary>
        /// National projects live in the constructible database, so every constructible is scanned
        /// and only the project type is kept.
        /// </summary>
        private static NationalProject_Leveling FindNationalProjectUnlockingConstructible(ConstructibleDefinition constructible)
        {
            foreach (ConstructibleDefinition constructibleDefinition in Databases.GetDatabase<ConstructibleDefinition>(false))
            {
                NationalProject_Leveling nationalProjectDef = constructibleDefinition as NationalProject_Leveling;
                if (nationalProjectDef != null && FindEventUnlockingConstructible(constructible, nationalProjectDef) != null)
                {
                    return nationalProjectDef;
                }
            }
            return null;
        }

        private static SimulationEventEffect_UnlockConstructible FindEventUnlockingConstructible(ConstructibleDefinition currentConstructible, TechnologyDefinition tech)
        {
            foreach (SimulationEventEffect_UnlockConstructible ev in tech.SimulationEventEffects.OfType<SimulationEventEffect_UnlockConstructible>())
            {
                // Matches by element name against the item's Name.
                if (Array.Exists(ev.ConstructibleReferences, c => c.ElementName == currentConstructible.Name))
                {
                    return ev;
                }
            }
            return null;
        }

        private static SimulationEventEffect_UnlockConstructible FindEventUnlockingConstructible(ConstructibleDefinition currentConstructible, CivicDefinition civic)
        {
            // Any choice of the civic counts as unlocking, whichever choice a player takes.
            int length = civic.Choices.Length;
            for (int i = 0; i < length; i++)
            {
                foreach (SimulationEventEffect_UnlockConstructible ev in civic.Choices[i].SimulationEventEffects.OfType<SimulationEventEffect_UnlockConstructible>())
                {
                    if (Array.Exists(ev.ConstructibleReferences, c => c.ElementName == currentConstructible.Name))
                    {
                        return ev;
                    }
                }
            }
            return null;
        }
        private static SimulationEventEffect_UnlockConstructible FindEventUnlockingConstructible(ConstructibleDefinition currentConstructible, NationalProject_Leveling nationalProject)
        {
            SimulationEventEffect_UnlockConstructible unlockingEffect;
            // Level effects are checked before the repeating effect; the first match wins.
            foreach (SimulationEventEffect_UnlockConstructible ev in nationalProject.EffectByLevels.OfType<SimulationEventEffect_UnlockConstructible>())
            {
                if (Array.Exists(ev.ConstructibleReferences, c => c.ElementName == currentConstructible.Name))
                {
                    return ev;
                }
            }
            unlockingEffect = nationalProject.RepeatingEffect as SimulationEventEffect_UnlockConstructible;
            if (unlockingEffect != null && Array.Exists(unlockingEffect.ConstructibleReferences, c => c.ElementName == currentConstructible.Name))
            {
                return unlockingEffect;
            }
            return null;
        }

        /// <summary>
        /// A civic has no era of its own. Its era is taken from the first technology prerequisite
        /// on the trigger of a narrative event that unlocks it. Returns null with index -1 when
        /// none is found.
        /// </summary>
        private static string FindCivicEra(CivicDefinition civic, out int eraIndex)
        {
            eraIndex = -1;
            foreach (NarrativeEventDefinition narrativeEvent in Databases.GetDatabase<NarrativeEventDefinition>(false))
            {
                foreach (NarrativeEventChoice choice in narrativeEvent.Choices)
                {
                    foreach (NarrativeEventEffect effect in choice.NarrativeEventEffects)
                    {
                        SimulationEventEffect_UnlockCivics unlockCivics = effect.SimulationEventEffect as SimulationEventEffect_UnlockCivics;
                        if (unlockCivics != null && unlockCivics.CivicReference.ElementName == civic.Name)
                        {
                            foreach (SimulationEventPrerequisite prerequisite in narrativeEvent.Trigger.SimulationEventTrigger.Prerequisites)
                            {
                                SimulationEventPrerequisite_Empire_Technology empireTechPrerequisite = prerequisite as SimulationEventPrerequisite_Empire_Technology;
                                if (empireTechPrerequisite != null)
                                {
                                    TechnologyDefinition techDef = empireTechPrerequisite.Technology.GetDatatableElement<TechnologyDefinition>();
                                    eraIndex = techDef.EraDefinition.EraIndex;
                                    return techDef.EraReference.ElementName.ToString();
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Works out era and unlocking source. Priority: technology, then civic (only when its era
        /// is found), then national project, then the item's own era prerequisite. Resource
        /// extraction can still override afterwards, except when an earlier step returned.
        /// </summary>
        private static void SetUnlockCharacteristics(ConstructibleDefinition constructible, out string era, out int eraIndex, out string unlockedBy)
        {
            TechnologyDefinition tech = FindTechUnlockingConstructible(constructible);
            // Default era: 0 for units, 1 for everything else.
            if (constructible is UnitDefinition)
            {
                era = "Era0";
                eraIndex = 0;
            }
            else
            {
                era = "Era1";
                eraIndex = 1;
            }

            unlockedBy = string.Empty;

            if (constructible.FactionPrerequisite.FactionNames.Length != 0)
            {
                // Only the first listed faction is used, and GetValue is expected to find it.
                FactionDefinition faction = Databases.GetDatabase<FactionDefinition>(false).GetValue(constructible.FactionPrerequisite.FactionNames[0]);
                if (faction.EraDefinition != null)
                {
                    era = faction.EraDefinition.Name.ToString();
                    eraIndex = faction.EraDefinition.EraIndex;
                    unlockedBy = TitleHelper.GetTitle(faction);
                }
            }
            if (tech != null)
            {

                // A technology only raises the era, never lowers it. A faction era of 3 with a
                // technology of era 2 stays at 3. The unlocker becomes the technology either way.
                if (tech.EraDefinition.EraIndex >= eraIndex)
                {
                    era = tech.EraReference.ElementName.ToString();
                    eraIndex = tech.EraDefinition.EraIndex;
                }
                unlockedBy = TitleHelper.GetTitle(tech);
                return;
            }
            else
            {
                CivicDefinition civic = FindCivicUnlockingConstructible(constructible);
                if (civic != null)
                {
                    era = FindCivicEra(civic, out eraIndex);
                    unlockedBy = TitleHelper.GetTitle(civic);
                    // When no era is found for the civic, the title is kept and the search falls
                    // through to national projects and the era prerequisite. The era string is
                    // null at that point until overwritten.
                    if (eraIndex >= 0)
                    {
                        return;
                    }
                }
                NationalProject_Leveling nationalProject = FindNationalProjectUnlockingConstructible(constructible);
                if (nationalProject != null)
                {
                    string temp;
                    // Recursion takes the project's own era; its unlocker title is discarded in
                    // favour of the project's title.
                    SetUnlockCharacteristics(nationalProject, out era, out eraIndex, out temp);
                    unlockedBy = TitleHelper.GetTitle(nationalProject);
                    return;
                }
            }

            // Only "exists" or "greater than" prerequisites set a lower bound that marks the
            // item's era.
            if (!StaticString.IsNullOrEmpty(constructible.EraPrerequisite.EraReference.ElementName) &&
                    (constructible.EraPrerequisite.Operator == EraPrerequisite.Operators.Exist ||
                        constructible.EraPrerequisite.Operator == EraPrerequisite.Operators.Greater))
            {
                era = constructible.EraPrerequisite.EraReference.ElementName.ToString();
                eraIndex = constructible.EraPrerequisite.EraIndex;
            }

            var extDistrict = constructible as ExtensionDistrictDefinition;
            ResourceDepositDefinition poi;
            if (extDistrict != null && extDistrict.ExtractResource &&
                ExtensionDistrictWrapper<ExtensionDistrictDefinition>.TryGetExploitedResourceDeposit(extDistrict, out poi))
            {
                // Resources that appear from era 1 onward move the district into that resource's
                // era.
                if (poi.ResourceDefinition.EraOfApparition >= 1)
                {
                    era = poi.ResourceDefinition.EraReference.ElementName.ToString();
                    eraIndex = poi.ResourceDefinition.EraOfApparition;
                }

                TechnologyDefinition td;
                // The technology that reveals the resource replaces any faction unlocker.
                if (POIWrapper.TryGetTechnologyUnlocking(poi.ResourceDefinition, out td))
                {
                    unlockedBy = TitleHelper.GetTitle(td);
                }
            }
        }
    }
}
