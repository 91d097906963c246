/*
 * Turns simulation event effects into localization keys for wiki pages, and lists the titles of
 * what effects unlock. The array overload of Translate filters the effects. It uses a UI mapper's
 * description when an effect names a mapper override, and otherwise defers to the single-effect
 * overload. That overload first gets localized text from SimulationEvaluatorHelper, then builds a
 * key from the effect's runtime type and fields, and passes key and text together to
 * UIMappersHelper before returning the key. GetUnlock is independent: it resolves the datatable
 * references of unlock effects into display titles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Wiki.Helpers
{
	/// <summary>
	/// Holds no fields; the only state its methods touch is what UIMappersHelper keeps for saved
	/// translations.
	/// </summary>
	public static class SimulationEventEffectHelper
	{
		/// <summary>
		/// Returns keys in input order, one per kept effect. Hidden effects are skipped, and so are
		/// effects whose exact runtime type is in ignoredTypes. A subclass of a listed type is not
		/// skipped, because Contains compares Type objects by equality. Effects for which no text
		/// could be produced are also dropped. A null ignoredTypes ignores nothing, and an empty
		/// input gives an empty array.
		/// </summary>
		public static string[] Translate(SimulationEventEffect[] simulationEvents, List<Type> ignoredTypes = null)
		{
			List<string> translationKeys = new List<string>();
			for (int i = 0; i < simulationEvents.Length; i++)
			{
				SimulationEventEffect simulationEventEffect = simulationEvents[i];
				if (simulationEventEffect.Hidden)
				{
					continue;
				}
				if (ignoredTypes != null && ignoredTypes.Contains(simulationEventEffect.GetType()))
				{
					continue;
				}
				// A mapper override takes precedence over type-based translation: the mapper is
				// looked up by that name and its Description becomes the key, so the effect's own
				// fields play no part.
				if (!string.IsNullOrEmpty(simulationEventEffect.UIMapperOverride))
				{
					UIMapper uimapper;
					UIMappersHelper.TryGetValue(new StaticString(simulationEventEffect.UIMapperOverride), out uimapper);
					UIMappersHelper.SaveTranslationValue(uimapper.Description, null, null);
					translationKeys.Add(uimapper.Description);
				}
				else
				{
					// A null result means the localizer returned no text for this effect, so
					// nothing is added rather than an empty entry.
					string translationKey = SimulationEventEffectHelper.Translate(simulationEventEffect);
					if (translationKey != null)
					{
						translationKeys.Add(translationKey);
					}
				}
			}
			return translationKeys.ToArray();
		}

		/// <summary>
		/// Works in two steps: fetch the localized text, then choose a key by the effect's runtime
		/// type. Returns null when there is no text. Otherwise the returned key has already been
		/// passed with its text to UIMappersHelper.SaveTranslationValue before the caller sees it.
		/// </summary>
		public static string Translate(SimulationEventEffect eventEffect)
		{
			string localizedText = SimulationEvaluatorHelper.LocalizeSimulationEventEffect(eventEffect);
			// Checking first means no key is built or saved for an effect that has nothing to
			// show.
			if (string.IsNullOrEmpty(localizedText))
			{
				return null;
			}
			// Remains the key only when none of the type branches below matches the effect.
			string localizationKey = "[NOLOCKEY]";
			// The branches are is-checks tried top to bottom, so an effect whose type matches more
			// than one takes the first; a derived type must sit above its base to get its own key.
			// Most keys are a prefix plus the effect's identifying fields, so two effects with
			// equal fields share one key.
			if (eventEffect is SimulationEventEffect_UnlockResource simulationEventEffect_UnlockResource)
			{
				// Element names are joined into one string and hashed, so the key stays short
				// however many resources are listed. The same names in the same order always give
				// the same key, while a different order gives a different one.
				string resourcesHash = Hash128.Compute(ContractWrapper<DatatableElement>.ListToString<StaticString>(from r in simulationEventEffect_UnlockResource.ResourceReferences
				select r.ElementName)).ToString();
				localizationKey = "%Effect_UnlockResource_" + resourcesHash;
			}
			else if (eventEffect is SimulationEventEffect_UnlockCivics simulationEventEffect_UnlockCivics)
			{
				// string.Format calls ToString on the argument; an element name "Civic_A" gives
				// "%Effect_UnlockCivics_Civic_A".
				localizationKey = string.Format("%Effect_UnlockCivics_{0}", new object[]
				{
					simulationEventEffect_UnlockCivics.CivicReference.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_UnlockConstructible simulationEventEffect_UnlockConstructible)
			{
				string constructiblesHash = Hash128.Compute(ContractWrapper<DatatableElement>.ListToString<StaticString>(from c in simulationEventEffect_UnlockConstructible.ConstructibleReferences
				select c.ElementName)).ToString();
				localizationKey = "%Effect_UnlockConstructible_" + constructiblesHash;
			}
			else if (eventEffect is SimulationEventEffect_UnlockAction simulationEventEffect_UnlockAction)
			{
				localizationKey = string.Format("%Effect_UnlockAction_{0}", new object[]
				{
					simulationEventEffect_UnlockAction.ActionType
				});
			}
			else if (eventEffect is SimulationEventEffect_ApplyDescriptor simulationEventEffect_ApplyDescriptor)
			{
				// An empty descriptor name falls back to the description override: empty name plus
				// override "X" gives "%Effect_ApplyDescriptor_X". If both are empty, the key is
				// just the prefix.
				string descriptorName = simulationEventEffect_ApplyDescriptor.Descriptor.ElementName.ToString();
				if (string.IsNullOrEmpty(descriptorName))
				{
					descriptorName = simulationEventEffect_ApplyDescriptor.SimulationEffectDescriptionOverride;
				}
				localizationKey = "%Effect_ApplyDescriptor_" + descriptorName;
			}
			else if (eventEffect is SimulationEventEffect_ApplyCostModifier simulationEventEffect_ApplyCostModifier)
			{
				localizationKey = string.Format("%Effect_ApplyCostModifier_{0}", new object[]
				{
					simulationEventEffect_ApplyCostModifier.CostModifierReference.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_ProhibitConstructibles simulationEventEffect_ProhibitConstructibles)
			{
				// Hashed the same way as the unlock case above; the different prefix keeps a
				// prohibition and an unlock of the same list under separate keys.
				string prohibitedConstructiblesHash = Hash128.Compute(ContractWrapper<DatatableElement>.ListToString<StaticString>(from c in simulationEventEffect_ProhibitConstructibles.ConstructibleReferences
				select c.ElementName)).ToString();
				localizationKey = "%Effect_ProhibitConstructible_" + prohibitedConstructiblesHash;
			}
			else if (eventEffect is SimulationEventEffect_RemoveSettlementImprovement simulationEventEffect_RemoveSettlementImprovement)
			{
				localizationKey = string.Format("%Effect_RemoveSettlementImprovment_{0}", new object[]
				{
					simulationEventEffect_RemoveSettlementImprovement.ImprovementDefinition.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_ModifyIdeologicalAxis simulationEventEffect_ModifyIdeologicalAxis)
			{
				// Delta is part of the key, so the same axis with delta 2 and with delta -2 yields
				// "..._2" and "..._-2", each saved with its own text.
				localizationKey = string.Format("%Effect_ModifyIdeologicalAxis_{0}_{1}", new object[]
				{
					simulationEventEffect_ModifyIdeologicalAxis.IdeologicalAxisReference.ElementName,
					simulationEventEffect_ModifyIdeologicalAxis.Delta
				});
			}
			else if (eventEffect is SimulationEventEffect_AddOrRemoveMoney simulationEventEffect_AddOrRemoveMoney)
			{
				localizationKey = string.Format("%Effect_AddOrRemoveMoney_{0}_{1}", new object[]
				{
					simulationEventEffect_AddOrRemoveMoney.TargetID,
					simulationEventEffect_AddOrRemoveMoney.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_AddFame simulationEventEffect_AddFame)
			{
				// An amount of 25 yields "%Effect_AddFame_25"; each distinct amount gets its own
				// key.
				localizationKey = string.Format("%Effect_AddFame_{0}", new object[]
				{
					simulationEventEffect_AddFame.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_AddGrowth simulationEventEffect_AddGrowth)
			{
				localizationKey = string.Format("%Effect_AddGrowth_{0}", new object[]
				{
					simulationEventEffect_AddGrowth.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_AddInfluence simulationEventEffect_AddInfluence)
			{
				localizationKey = string.Format("%Effect_AddInfluence_{0}", new object[]
				{
					simulationEventEffect_AddInfluence.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_SpawnNavalArmyOnSettlement simulationEventEffect_SpawnNavalArmyOnSettlement)
			{
				// Built by concatenation, where a null ArmyName adds nothing and leaves only the
				// prefix.
				localizationKey = "%Effect_SpawnNaval_" + simulationEventEffect_SpawnNavalArmyOnSettlement.ArmyName;
			}
			else if (eventEffect is SimulationEventEffect_SpawnArmy simulationEventEffect_SpawnArmy)
			{
				localizationKey = "%Effect_SpawnArmy_" + simulationEventEffect_SpawnArmy.ArmyName;
			}
			else if (eventEffect is SimulationEventEffect_ForceCivicChoice simulationEventEffect_ForceCivicChoice)
			{
				localizationKey = string.Format("%Effect_ForceCivicChoice_{0}_{1}", new object[]
				{
					simulationEventEffect_ForceCivicChoice.CivicDefinition.ElementName,
					simulationEventEffect_ForceCivicChoice.ChoiceIndex
				});
			}
			else if (eventEffect is SimulationEventEffect_UnlockTechnology simulationEventEffect_UnlockTechnology)
			{
				localizationKey = string.Format("%Effect_UnlockTechnology_{0}", new object[]
				{
					simulationEventEffect_UnlockTechnology.TechnologyReference.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_AddOrRemovePopulation simulationEventEffect_AddOrRemovePopulation)
			{
				// Population comes before the target here, the reverse of the money effect's field
				// order, so keys of the two kinds cannot be compared by position.
				localizationKey = string.Format("%Effect_AddOrRemovePopulation_{0}_{1}", new object[]
				{
					simulationEventEffect_AddOrRemovePopulation.Population,
					simulationEventEffect_AddOrRemovePopulation.TargetID
				});
			}
			else if (eventEffect is SimulationEventEffect_RevealNewWorld)
			{
				localizationKey = "%Effect_RevealNewWorld";
			}
			else if (eventEffect is SimulationEventEffect_TriggerNarrativeEvent simulationEventEffect_TriggerNarrativeEvent)
			{
				// Uses the description override as the whole key when present, otherwise a fixed
				// key, so this key carries no prefix-plus-field structure.
				localizationKey = ((!string.IsNullOrEmpty(simulationEventEffect_TriggerNarrativeEvent.SimulationEffectDescriptionOverride)) ? simulationEventEffect_TriggerNarrativeEvent.SimulationEffectDescriptionOverride : "Effect_TriggerNarrativeEvent");
			}
			else if (eventEffect is SimulationEventEffect_ApplyStatus simulationEventEffect_ApplyStatus)
			{
				// Status name, target and duration all go into the key; changing any one of them
				// gives a distinct key.
				localizationKey = string.Format("%Effect_ApplyStatus_{0}_{1}_{2}", new object[]
				{
					simulationEventEffect_ApplyStatus.StatusDefinition.ElementName,
					simulationEventEffect_ApplyStatus.TargetID,
					simulationEventEffect_ApplyStatus.Duration
				});
			}
			else if (eventEffect is SimulationEventEffect_DeactivateDistrict simulationEventEffect_DeactivateDistrict)
			{
				// Only the target ID goes into the key, so every such effect on the same target
				// shares one key and one saved text.
				localizationKey = "%Effect_DeactivateDistrict_" + simulationEventEffect_DeactivateDistrict.TargetID;
			}
			else if (eventEffect is SimulationEventEffect_AddOrRemoveRevolutionPoint simulationEventEffect_AddOrRemoveRevolutionPoint)
			{
				localizationKey = string.Format("%Effect_AddOrRemoveRevolution_{0}", new object[]
				{
					simulationEventEffect_AddOrRemoveRevolutionPoint.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_AddCivicPoints simulationEventEffect_AddCivicPoints)
			{
				localizationKey = string.Format("%Effect_AddCivicPoint_{0}", new object[]
				{
					simulationEventEffect_AddCivicPoints.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_ForceSecular)
			{
				localizationKey = "%Effect_ForceSecular";
			}
			else if (eventEffect is SimulationEventEffect_ForceAtheism)
			{
				localizationKey = "%Effect_ForceAtheism";
			}
			else if (eventEffect is SimulationEventEffect_ForceAntiImperialism)
			{
				localizationKey = "%Effect_ForceAntiImerialism";
			}
			else if (eventEffect is SimulationEventEffect_ForceImperialism)
			{
				localizationKey = "%Effect_ForceImerialism";
			}
			else if (eventEffect is SimulationEventEffect_AddSettlementEventStatus simulationEventEffect_AddSettlementEventStatus)
			{
				localizationKey = string.Format("%Effect_AddSettlementEventStatus_{0}_{1}_{2}", new object[]
				{
					simulationEventEffect_AddSettlementEventStatus.SettlementEvent,
					simulationEventEffect_AddSettlementEventStatus.StatusToApply.ElementName,
					simulationEventEffect_AddSettlementEventStatus.Duration
				});
			}
			else if (eventEffect is SimulationEventEffect_ApplyDiplomaticDescriptor simulationEventEffect_ApplyDiplomaticDescriptor)
			{
				localizationKey = string.Format("%Effect_ApplyDiplomaticDescriptor_{0}", new object[]
				{
					simulationEventEffect_ApplyDiplomaticDescriptor.Descriptor.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_AddEmpireExoticDiplomaticAbility simulationEventEffect_AddEmpireExoticDiplomaticAbility)
			{
				// The abilities value is formatted through its own ToString, so the key holds
				// whatever text that type produces.
				localizationKey = string.Format("%Effect_AddEmpireExoticDiplomaticAbility_{0}", new object[]
				{
					simulationEventEffect_AddEmpireExoticDiplomaticAbility.DiplomaticAbilities
				});
			}
			else if (eventEffect is SimulationEventEffect_RaiseOveruseFlag simulationEventEffect_RaiseOveruseFlag)
			{
				localizationKey = "%Effect_RaiseOveruseFlag_" + simulationEventEffect_RaiseOveruseFlag.TargetID;
			}
			else if (eventEffect is SimulationEventEffect_SupressRevolutionGauge simulationEventEffect_SupressRevolutionGauge)
			{
				localizationKey = "%Effect_SuppressRevolutionGauge_" + simulationEventEffect_SupressRevolutionGauge.TargetID;
			}
			else if (eventEffect is SimulationEventEffect_AddAutoBuilder simulationEventEffect_AddAutoBuilder)
			{
				// The constructible name and the prerequisite are concatenated with no separator
				// before hashing. The hash therefore depends only on the combined string.
				string autoBuilderHash = Hash128.Compute(string.Format("{0}{1}", simulationEventEffect_AddAutoBuilder.ConstructibleReference.ElementName, simulationEventEffect_AddAutoBuilder.SettlementStatusPrerequisite)).ToString();
				localizationKey = "%Effect_AddAutoBuilder_" + autoBuilderHash;
			}
			else if (eventEffect is SimulationEventEffect_ProhibitAction simulationEventEffect_ProhibitAction)
			{
				localizationKey = string.Format("%Effect_ProhibitAction_{0}", new object[]
				{
					simulationEventEffect_ProhibitAction.ActionType
				});
			}
			else if (eventEffect is SimulationEventEffect_ResetAllCivics)
			{
				localizationKey = "%Effect_ResetAllCivics";
			}
			else if (eventEffect is SimulationEventEffect_UpgradeAllRoads)
			{
				localizationKey = "%Effect_UpgradeRoads";
			}
			else if (eventEffect is SimulationEventEffect_AddEmpireWidePathfindingFlags simulationEventEffect_AddEmpireWidePathfindingFlags)
			{
				localizationKey = string.Format("%Effect_AddPathfindingFlags_{0}", new object[]
				{
					simulationEventEffect_AddEmpireWidePathfindingFlags.PathfindingFlag
				});
			}
			else if (eventEffect is SimulationEventEffect_AddResearch simulationEventEffect_AddResearch)
			{
				localizationKey = string.Format("Effect_AddResearch_{0}_{1}", new object[]
				{
					simulationEventEffect_AddResearch.Amount,
					simulationEventEffect_AddResearch.TargetID
				});
			}
			else if (eventEffect is SimulationEventEffect_AddKnowledge simulationEventEffect_AddKnowledge)
			{
				localizationKey = string.Format("Effect_AddKnowledge_{0}_{1}", new object[]
				{
					simulationEventEffect_AddKnowledge.Amount,
					simulationEventEffect_AddKnowledge.TargetID
				});
			}
			else if (eventEffect is SimulationEventEffect_AddEmpirePermanentFactionTrait simulationEventEffect_AddEmpirePermanentFactionTrait)
			{
				localizationKey = string.Format("Effect_AddFactionTrait_{0}", new object[]
				{
					simulationEventEffect_AddEmpirePermanentFactionTrait.FactionTrait.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_DestroyEntity simulationEventEffect_DestroyEntity)
			{
				localizationKey = "Effect_DestroyEntity_" + simulationEventEffect_DestroyEntity.TargetID;
			}
			else if (eventEffect is SimulationEventEffect_ApplyExperienceModifier simulationEventEffect_ApplyExperienceModifier)
			{
				localizationKey = string.Format("Effect_ApplyExpModifier_{0}", new object[]
				{
					simulationEventEffect_ApplyExperienceModifier.ExperienceModifierReference.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_LaunchSatellite)
			{
				localizationKey = "Effect_LaunchSatellite";
			}
			else if (eventEffect is SimulationEventEffect_ForceBuyOutpostWithMoney)
			{
				localizationKey = "Effect_ForceBuyOutpostWithMoney";
			}
			else if (eventEffect is SimulationEventEffect_UnlockSettlementStartingPackage simulationEventEffect_UnlockSettlementStartingPackage)
			{
				localizationKey = string.Format("Effect_UnlockSettlementStartingPackage_{0}", new object[]
				{
					simulationEventEffect_UnlockSettlementStartingPackage.StartingPackageReference.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_AddEmpireBattleAbility simulationEventEffect_AddEmpireBattleAbility)
			{
				localizationKey = string.Format("Effect_UnlockSettlementStartingPackage_{0}", new object[]
				{
					simulationEventEffect_AddEmpireBattleAbility.BattleAbilityDefinition.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_DestroyDistrict simulationEventEffect_DestroyDistrict)
			{
				localizationKey = "Effect_DestroyDistrict_" + simulationEventEffect_DestroyDistrict.TargetID;
			}
			else if (eventEffect is SimulationEventEffect_KillUnitFromArmy simulationEventEffect_KillUnitFromArmy)
			{
				localizationKey = "Effect_KillUnitFromArmy_" + simulationEventEffect_KillUnitFromArmy.UnitsToKill;
			}
			else if (eventEffect is SimulationEventEffect_SpaceRaceEndGame)
			{
				localizationKey = "Effect_SpaceRaceEndgame";
			}
			else
			{
				// An unmatched type is logged by name and still reaches the save below, using the
				// placeholder key.
				Diagnostics.LogError("SimulationEventEffect type not treated in localisation: {0}", new object[]
				{
					eventEffect.GetType().Name
				});
			}
			// Saving happens for every effect that reached this point, including the placeholder
			// case, so the caller always gets a key that has been passed on with text.
			UIMappersHelper.SaveTranslationValue(localizationKey, localizedText);
			return localizationKey;
		}

		/// <summary>
		/// Fills unlocks with the titles of constructibles and resources unlocked by the effects,
		/// ordered by effect and then by reference within each. The list is cleared first, so
		/// earlier contents are discarded, and it must not be null. Effects of any other type add
		/// nothing.
		/// </summary>
		public static void GetUnlock(SimulationEventEffect[] effects, ref List<string> unlocks)
		{
			unlocks.Clear();
			foreach (SimulationEventEffect simulationEventEffect in effects)
			{
				SimulationEventEffect_UnlockConstructible simulationEventEffect_UnlockConstructible = simulationEventEffect as SimulationEventEffect_UnlockConstructible;
				if (simulationEventEffect_UnlockConstructible != null)
				{
					foreach (DatatableElementReference constructibleReference in simulationEventEffect_UnlockConstructible.ConstructibleReferences)
					{
						// Each reference is resolved to its ConstructibleDefinition, and
						// TitleHelper supplies the displayed title.
						ConstructibleDefinition constructibleDefinition = constructibleReference.GetDatatableElement<ConstructibleDefinition>();
						unlocks.Add(TitleHelper.GetTitle(constructibleDefinition));
					}
				}
				else
				{
					SimulationEventEffect_UnlockResource simulationEventEffect_UnlockResource = simulationEventEffect as SimulationEventEffect_UnlockResource;
					if (simulationEventEffect_UnlockResource != null)
					{
						foreach (DatatableElementReference resourceReference in simulationEventEffect_UnlockResource.ResourceReferences)
						{
							ResourceDefinition resourceDefinition = resourceReference.GetDatatableElement<ResourceDefinition>();
							// Resources are titled from their ResourceType through
							// ConstructibleWrapper rather than from the definition object itself.
							unlocks.Add(ConstructibleWrapper<ConstructibleDefinition>.GetResourceTitle(resourceDefinition.ResourceType));
						}
					}
				}
			}
		}
	}
}
