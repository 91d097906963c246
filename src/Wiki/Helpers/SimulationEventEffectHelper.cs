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
	public static class SimulationEventEffectHelper
	{
		/// <summary>
		/// Builds one translation key per visible effect, keeping the input order. Hidden effects
		/// and effects whose exact runtime type is in ignoredTypes are skipped; a subclass of an
		/// ignored type is not matched. An empty input gives an empty array.
		/// </summary>
		public static string[] Translate(SimulationEventEffect[] simulationEvents, List<Type> ignoredTypes = null)
		{
			List<string> list = new List<string>();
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
				// An override mapper replaces the generated key completely: its description is
				// recorded and returned as it stands, and Translate(eventEffect) is never called
				// for this effect.
				if (!string.IsNullOrEmpty(simulationEventEffect.UIMapperOverride))
				{
					UIMapper uimapper;
					// The result of TryGetValue is not checked, so the next two lines assume a
					// mapper exists for every override name used in the data.
					UIMappersHelper.TryGetValue(new StaticString(simulationEventEffect.UIMapperOverride), out uimapper);
					UIMappersHelper.SaveTranslationValue(uimapper.Description, null, null);
					list.Add(uimapper.Description);
				}
				else
				{
					string text = SimulationEventEffectHelper.Translate(simulationEventEffect);
					if (text != null)
					{
						list.Add(text);
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Returns the translation key for one effect and records the pair (key, localized text) as
		/// a side effect, or returns null when there is no text. Keys are built from the effect's
		/// fields, so two effects of the same type with equal fields share a key and a text.
		/// </summary>
		public static string Translate(SimulationEventEffect eventEffect)
		{
			// A null or empty localized text means the effect has nothing to show, so no key is
			// made and the caller leaves it out of the list.
			string text = SimulationEvaluatorHelper.LocalizeSimulationEventEffect(eventEffect);
			if (string.IsNullOrEmpty(text))
			{
				return null;
			}
			// Fallback key for effect types that match no branch below; every such effect then
			// shares this one key, and the last text saved under it wins.
			string text2 = "[NOLOCKEY]";
			// The type checks run in order and the first match wins. A new effect type that
			// derives from one listed here must be placed before its base type, or it will take
			// the base type's key.
			if (eventEffect is SimulationEventEffect_UnlockResource simulationEventEffect_UnlockResource)
			{
				// Lists of several references are hashed into one fixed-length suffix, so the key
				// stays short and is the same every time the same names come in the same order; a
				// different order gives a different key.
				string text3 = Hash128.Compute(ContractWrapper<DatatableElement>.ListToString<StaticString>(from r in simulationEventEffect_UnlockResource.ResourceReferences
				select r.ElementName)).ToString();
				text2 = "%Effect_UnlockResource_" + text3;
			}
			else if (eventEffect is SimulationEventEffect_UnlockCivics simulationEventEffect_UnlockCivics)
			{
				text2 = string.Format("%Effect_UnlockCivics_{0}", new object[]
				{
					simulationEventEffect_UnlockCivics.CivicReference.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_UnlockConstructible simulationEventEffect_UnlockConstructible)
			{
				string text4 = Hash128.Compute(ContractWrapper<DatatableElement>.ListToString<StaticString>(from c in simulationEventEffect_UnlockConstructible.ConstructibleReferences
				select c.ElementName)).ToString();
				text2 = "%Effect_UnlockConstructible_" + text4;
			}
			else if (eventEffect is SimulationEventEffect_UnlockAction simulationEventEffect_UnlockAction)
			{
				text2 = string.Format("%Effect_UnlockAction_{0}", new object[]
				{
					simulationEventEffect_UnlockAction.ActionType
				});
			}
			else if (eventEffect is SimulationEventEffect_ApplyDescriptor simulationEventEffect_ApplyDescriptor)
			{
				// When the descriptor reference has no name, the description override becomes the
				// key suffix, so two such effects with the same override share one key.
				string str = simulationEventEffect_ApplyDescriptor.Descriptor.ElementName.ToString();
				if (string.IsNullOrEmpty(str))
				{
					str = simulationEventEffect_ApplyDescriptor.SimulationEffectDescriptionOverride;
				}
				text2 = "%Effect_ApplyDescriptor_" + str;
			}
			else if (eventEffect is SimulationEventEffect_ApplyCostModifier simulationEventEffect_ApplyCostModifier)
			{
				text2 = string.Format("%Effect_ApplyCostModifier_{0}", new object[]
				{
					simulationEventEffect_ApplyCostModifier.CostModifierReference.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_ProhibitConstructibles simulationEventEffect_ProhibitConstructibles)
			{
				string text5 = Hash128.Compute(ContractWrapper<DatatableElement>.ListToString<StaticString>(from c in simulationEventEffect_ProhibitConstructibles.ConstructibleReferences
				select c.ElementName)).ToString();
				text2 = "%Effect_ProhibitConstructible_" + text5;
			}
			else if (eventEffect is SimulationEventEffect_RemoveSettlementImprovement simulationEventEffect_RemoveSettlementImprovement)
			{
				text2 = string.Format("%Effect_RemoveSettlementImprovment_{0}", new object[]
				{
					simulationEventEffect_RemoveSettlementImprovement.ImprovementDefinition.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_ModifyIdeologicalAxis simulationEventEffect_ModifyIdeologicalAxis)
			{
				// Numeric values are part of the key, so a change of +1 and a change of +2 on the
				// same axis give two separate keys, e.g. "_AxisName_1" and "_AxisName_2".
				text2 = string.Format("%Effect_ModifyIdeologicalAxis_{0}_{1}", new object[]
				{
					simulationEventEffect_ModifyIdeologicalAxis.IdeologicalAxisReference.ElementName,
					simulationEventEffect_ModifyIdeologicalAxis.Delta
				});
			}
			else if (eventEffect is SimulationEventEffect_AddOrRemoveMoney simulationEventEffect_AddOrRemoveMoney)
			{
				text2 = string.Format("%Effect_AddOrRemoveMoney_{0}_{1}", new object[]
				{
					simulationEventEffect_AddOrRemoveMoney.TargetID,
					simulationEventEffect_AddOrRemoveMoney.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_AddFame simulationEventEffect_AddFame)
			{
				text2 = string.Format("%Effect_AddFame_{0}", new object[]
				{
					simulationEventEffect_AddFame.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_AddGrowth simulationEventEffect_AddGrowth)
			{
				text2 = string.Format("%Effect_AddGrowth_{0}", new object[]
				{
					simulationEventEffect_AddGrowth.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_AddInfluence simulationEventEffect_AddInfluence)
			{
				text2 = string.Format("%Effect_AddInfluence_{0}", new object[]
				{
					simulationEventEffect_AddInfluence.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_SpawnNavalArmyOnSettlement simulationEventEffect_SpawnNavalArmyOnSettlement)
			{
				text2 = "%Effect_SpawnNaval_" + simulationEventEffect_SpawnNavalArmyOnSettlement.ArmyName;
			}
			else if (eventEffect is SimulationEventEffect_SpawnArmy simulationEventEffect_SpawnArmy)
			{
				text2 = "%Effect_SpawnArmy_" + simulationEventEffect_SpawnArmy.ArmyName;
			}
			else if (eventEffect is SimulationEventEffect_ForceCivicChoice simulationEventEffect_ForceCivicChoice)
			{
				text2 = string.Format("%Effect_ForceCivicChoice_{0}_{1}", new object[]
				{
					simulationEventEffect_ForceCivicChoice.CivicDefinition.ElementName,
					simulationEventEffect_ForceCivicChoice.ChoiceIndex
				});
			}
			else if (eventEffect is SimulationEventEffect_UnlockTechnology simulationEventEffect_UnlockTechnology)
			{
				text2 = string.Format("%Effect_UnlockTechnology_{0}", new object[]
				{
					simulationEventEffect_UnlockTechnology.TechnologyReference.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_AddOrRemovePopulation simulationEventEffect_AddOrRemovePopulation)
			{
				text2 = string.Format("%Effect_AddOrRemovePopulation_{0}_{1}", new object[]
				{
					simulationEventEffect_AddOrRemovePopulation.Population,
					simulationEventEffect_AddOrRemovePopulation.TargetID
				});
			}
			else if (eventEffect is SimulationEventEffect_RevealNewWorld)
			{
				text2 = "%Effect_RevealNewWorld";
			}
			else if (eventEffect is SimulationEventEffect_TriggerNarrativeEvent simulationEventEffect_TriggerNarrativeEvent)
			{
				// An override here is used as the full key without the "%Effect_" prefix. With no
				// override, every narrative-event effect shares the single key
				// "Effect_TriggerNarrativeEvent".
				text2 = ((!string.IsNullOrEmpty(simulationEventEffect_TriggerNarrativeEvent.SimulationEffectDescriptionOverride)) ? simulationEventEffect_TriggerNarrativeEvent.SimulationEffectDescriptionOverride : "Effect_TriggerNarrativeEvent");
			}
			else if (eventEffect is SimulationEventEffect_ApplyStatus simulationEventEffect_ApplyStatus)
			{
				text2 = string.Format("%Effect_ApplyStatus_{0}_{1}_{2}", new object[]
				{
					simulationEventEffect_ApplyStatus.StatusDefinition.ElementName,
					simulationEventEffect_ApplyStatus.TargetID,
					simulationEventEffect_ApplyStatus.Duration
				});
			}
			else if (eventEffect is SimulationEventEffect_DeactivateDistrict simulationEventEffect_DeactivateDistrict)
			{
				text2 = "%Effect_DeactivateDistrict_" + simulationEventEffect_DeactivateDistrict.TargetID;
			}
			else if (eventEffect is SimulationEventEffect_AddOrRemoveRevolutionPoint simulationEventEffect_AddOrRemoveRevolutionPoint)
			{
				text2 = string.Format("%Effect_AddOrRemoveRevolution_{0}", new object[]
				{
					simulationEventEffect_AddOrRemoveRevolutionPoint.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_AddCivicPoints simulationEventEffect_AddCivicPoints)
			{
				text2 = string.Format("%Effect_AddCivicPoint_{0}", new object[]
				{
					simulationEventEffect_AddCivicPoints.Amount
				});
			}
			else if (eventEffect is SimulationEventEffect_ForceSecular)
			{
				text2 = "%Effect_ForceSecular";
			}
			else if (eventEffect is SimulationEventEffect_ForceAtheism)
			{
				text2 = "%Effect_ForceAtheism";
			}
			else if (eventEffect is SimulationEventEffect_ForceAntiImperialism)
			{
				// This key string is matched against recorded translations as written, so changing
				// its spelling splits it from text already saved under the old key.
				text2 = "%Effect_ForceAntiImerialism";
			}
			else if (eventEffect is SimulationEventEffect_ForceImperialism)
			{
				text2 = "%Effect_ForceImerialism";
			}
			else if (eventEffect is SimulationEventEffect_AddSettlementEventStatus simulationEventEffect_AddSettlementEventStatus)
			{
				text2 = string.Format("%Effect_AddSettlementEventStatus_{0}_{1}_{2}", new object[]
				{
					simulationEventEffect_AddSettlementEventStatus.SettlementEvent,
					simulationEventEffect_AddSettlementEventStatus.StatusToApply.ElementName,
					simulationEventEffect_AddSettlementEventStatus.Duration
				});
			}
			else if (eventEffect is SimulationEventEffect_ApplyDiplomaticDescriptor simulationEventEffect_ApplyDiplomaticDescriptor)
			{
				text2 = string.Format("%Effect_ApplyDiplomaticDescriptor_{0}", new object[]
				{
					simulationEventEffect_ApplyDiplomaticDescriptor.Descriptor.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_AddEmpireExoticDiplomaticAbility simulationEventEffect_AddEmpireExoticDiplomaticAbility)
			{
				text2 = string.Format("%Effect_AddEmpireExoticDiplomaticAbility_{0}", new object[]
				{
					simulationEventEffect_AddEmpireExoticDiplomaticAbility.DiplomaticAbilities
				});
			}
			else if (eventEffect is SimulationEventEffect_RaiseOveruseFlag simulationEventEffect_RaiseOveruseFlag)
			{
				text2 = "%Effect_RaiseOveruseFlag_" + simulationEventEffect_RaiseOveruseFlag.TargetID;
			}
			else if (eventEffect is SimulationEventEffect_SupressRevolutionGauge simulationEventEffect_SupressRevolutionGauge)
			{
				text2 = "%Effect_SuppressRevolutionGauge_" + simulationEventEffect_SupressRevolutionGauge.TargetID;
			}
			else if (eventEffect is SimulationEventEffect_AddAutoBuilder simulationEventEffect_AddAutoBuilder)
			{
				// The constructible name and the prerequisite are joined with no separator before
				// hashing, so different pairs whose joined text is the same get the same key.
				string text6 = Hash128.Compute(string.Format("{0}{1}", simulationEventEffect_AddAutoBuilder.ConstructibleReference.ElementName, simulationEventEffect_AddAutoBuilder.SettlementStatusPrerequisite)).ToString();
				text2 = "%Effect_AddAutoBuilder_" + text6;
			}
			else if (eventEffect is SimulationEventEffect_ProhibitAction simulationEventEffect_ProhibitAction)
			{
				text2 = string.Format("%Effect_ProhibitAction_{0}", new object[]
				{
					simulationEventEffect_ProhibitAction.ActionType
				});
			}
			else if (eventEffect is SimulationEventEffect_ResetAllCivics)
			{
				text2 = "%Effect_ResetAllCivics";
			}
			else if (eventEffect is SimulationEventEffect_UpgradeAllRoads)
			{
				text2 = "%Effect_UpgradeRoads";
			}
			else if (eventEffect is SimulationEventEffect_AddEmpireWidePathfindingFlags simulationEventEffect_AddEmpireWidePathfindingFlags)
			{
				text2 = string.Format("%Effect_AddPathfindingFlags_{0}", new object[]
				{
					simulationEventEffect_AddEmpireWidePathfindingFlags.PathfindingFlag
				});
			}
			else if (eventEffect is SimulationEventEffect_AddResearch simulationEventEffect_AddResearch)
			{
				// From here on keys have no leading "%", unlike the ones above; code that looks
				// keys up by prefix has to handle both forms.
				text2 = string.Format("Effect_AddResearch_{0}_{1}", new object[]
				{
					simulationEventEffect_AddResearch.Amount,
					simulationEventEffect_AddResearch.TargetID
				});
			}
			else if (eventEffect is SimulationEventEffect_AddKnowledge simulationEventEffect_AddKnowledge)
			{
				text2 = string.Format("Effect_AddKnowledge_{0}_{1}", new object[]
				{
					simulationEventEffect_AddKnowledge.Amount,
					simulationEventEffect_AddKnowledge.TargetID
				});
			}
			else if (eventEffect is SimulationEventEffect_AddEmpirePermanentFactionTrait simulationEventEffect_AddEmpirePermanentFactionTrait)
			{
				text2 = string.Format("Effect_AddFactionTrait_{0}", new object[]
				{
					simulationEventEffect_AddEmpirePermanentFactionTrait.FactionTrait.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_DestroyEntity simulationEventEffect_DestroyEntity)
			{
				text2 = "Effect_DestroyEntity_" + simulationEventEffect_DestroyEntity.TargetID;
			}
			else if (eventEffect is SimulationEventEffect_ApplyExperienceModifier simulationEventEffect_ApplyExperienceModifier)
			{
				text2 = string.Format("Effect_ApplyExpModifier_{0}", new object[]
				{
					simulationEventEffect_ApplyExperienceModifier.ExperienceModifierReference.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_LaunchSatellite)
			{
				text2 = "Effect_LaunchSatellite";
			}
			else if (eventEffect is SimulationEventEffect_ForceBuyOutpostWithMoney)
			{
				text2 = "Effect_ForceBuyOutpostWithMoney";
			}
			else if (eventEffect is SimulationEventEffect_UnlockSettlementStartingPackage simulationEventEffect_UnlockSettlementStartingPackage)
			{
				text2 = string.Format("Effect_UnlockSettlementStartingPackage_{0}", new object[]
				{
					simulationEventEffect_UnlockSettlementStartingPackage.StartingPackageReference.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_AddEmpireBattleAbility simulationEventEffect_AddEmpireBattleAbility)
			{
				// This key has the same prefix as the starting-package key above, so a battle
				// ability and a starting package with the same element name end up on one key.
				text2 = string.Format("Effect_UnlockSettlementStartingPackage_{0}", new object[]
				{
					simulationEventEffect_AddEmpireBattleAbility.BattleAbilityDefinition.ElementName
				});
			}
			else if (eventEffect is SimulationEventEffect_DestroyDistrict simulationEventEffect_DestroyDistrict)
			{
				text2 = "Effect_DestroyDistrict_" + simulationEventEffect_DestroyDistrict.TargetID;
			}
			else if (eventEffect is SimulationEventEffect_KillUnitFromArmy simulationEventEffect_KillUnitFromArmy)
			{
				text2 = "Effect_KillUnitFromArmy_" + simulationEventEffect_KillUnitFromArmy.UnitsToKill;
			}
			else if (eventEffect is SimulationEventEffect_SpaceRaceEndGame)
			{
				text2 = "Effect_SpaceRaceEndgame";
			}
			else
			{
				// An unhandled type is only logged; the effect still returns the shared
				// "[NOLOCKEY]" key with its text.
				Diagnostics.LogError("SimulationEventEffect type not treated in localisation: {0}", new object[]
				{
					eventEffect.GetType().Name
				});
			}
			// Saving after every match means the last effect translated under a given key decides
			// that key's recorded text.
			UIMappersHelper.SaveTranslationValue(text2, text);
			return text2;
		}

		/// <summary>
		/// Fills unlocks with display titles for every constructible and resource unlocked by the
		/// effects, in order. Existing entries are cleared first, and duplicates are kept. Other
		/// effect types add nothing.
		/// </summary>
		public static void GetUnlock(SimulationEventEffect[] effects, ref List<string> unlocks)
		{
			unlocks.Clear();
			foreach (SimulationEventEffect simulationEventEffect in effects)
			{
				SimulationEventEffect_UnlockConstructible simulationEventEffect_UnlockConstructible = simulationEventEffect as SimulationEventEffect_UnlockConstructible;
				if (simulationEventEffect_UnlockConstructible != null)
				{
					foreach (DatatableElementReference datatableElementReference in simulationEventEffect_UnlockConstructible.ConstructibleReferences)
					{
						ConstructibleDefinition datatableElement = datatableElementReference.GetDatatableElement<ConstructibleDefinition>();
						unlocks.Add(TitleHelper.GetTitle(datatableElement));
					}
				}
				else
				{
					SimulationEventEffect_UnlockResource simulationEventEffect_UnlockResource = simulationEventEffect as SimulationEventEffect_UnlockResource;
					if (simulationEventEffect_UnlockResource != null)
					{
						foreach (DatatableElementReference datatableElementReference2 in simulationEventEffect_UnlockResource.ResourceReferences)
						{
							ResourceDefinition datatableElement2 = datatableElementReference2.GetDatatableElement<ResourceDefinition>();
							// Resources take their title from their resource type rather than
							// their definition, so two definitions with the same type give the
							// same title.
							unlocks.Add(ConstructibleWrapper<ConstructibleDefinition>.GetResourceTitle(datatableElement2.ResourceType));
						}
					}
				}
			}
		}
	}
}
