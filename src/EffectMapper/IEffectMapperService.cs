/*
 * Contract for effect and breakdown queries. Each method returns an operation object of a type
 * specific to its query, from unit properties and constructible effects to resource, faith,
 * influence and diplomatic breakdowns, and on to tooltip requests. Many queries come as overload
 * sets in which a later overload adds a context such as a SimulationEntityGUID, an empire index or
 * a sub-property name. Results are read from the returned operation objects, never returned as
 * plain data.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.EffectMapper
{
	/// <summary>
	/// Being internal, the interface can be used only within its own assembly.
	/// </summary>
	internal interface IEffectMapperService : IService
	{
		/// <summary>
		/// Three ways to ask for unit properties: by entity GUID, by definition, or by definition
		/// with a context GUID.
		/// </summary>
		UnitPropertiesAsyncOperation GetUnitProperties(SimulationEntityGUID unitGuid);

		UnitPropertiesAsyncOperation GetUnitProperties(UnitDefinition unitDefinition);

		UnitPropertiesAsyncOperation GetUnitProperties(UnitDefinition unitDefinition, SimulationEntityGUID contextGuid);

		/// <summary>
		/// The second overload adds a context GUID to the same definition.
		/// </summary>
		ConstructibleEffectAsyncOperation GetConstructibleEffects(ConstructibleDefinition constructibleDefinition);

		ConstructibleEffectAsyncOperation GetConstructibleEffects(ConstructibleDefinition constructibleDefinition, SimulationEntityGUID contextGuid);

		/// <summary>
		/// Takes two empire indices, the second named otherEmpireIndex, plus a resource type.
		/// </summary>
		ResourceAccessBreakdownAsyncOperation GetResourceAccessBreakdown(int empireIndex, ResourceType resourceType, int otherEmpireIndex);

		ForwardedResourcesBreakdownAsyncOperation GetForwardedResourcesBreakdown(int merchantEmpireIndex);

		/// <summary>
		/// The second overload adds an empire index to the same effects array.
		/// </summary>
		SimulationEventEffectsAsyncOperation GetSimulationEventEffectsEvaluation(SimulationEventEffect[] simulationEventEffects);

		SimulationEventEffectsAsyncOperation GetSimulationEventEffectsEvaluation(SimulationEventEffect[] simulationEventEffects, int empireIndex);

		/// <summary>
		/// Categories come as a ListOfStruct of StaticString names.
		/// </summary>
		StatusInfosEffectsAsyncOperation GetStatusEffects(SimulationEntityGUID entityGuid, ListOfStruct<StaticString> categories);

		StatusInfosEffectsPreviewAsyncOperation GetStatusEffectsPreview(StaticString statusDefinitionName, int duration);

		UnlockEmpireBonusEffectAsyncOperation GetUnlockEmpireBonusEffects(StaticString descriptorName);

		DiplomaticAbilityEffectAsyncOperation GetDiplomaticAbilityEffects(AgreementCategory category, int level);

		WorldPositionAsyncOperation GetWorldPositionEvaluation(WorldPosition worldPosition);

		BattleWorldPositionAsyncOperation GetBattleWorldPositionEvaluation(WorldPosition worldPosition);

		/// <summary>
		/// Of the three property breakdown overloads, only this one and the next take
		/// BreakdownOptions; the third takes a sub-property name without options.
		/// </summary>
		PropertyBreakdownAsyncOperation GetPropertyBreakdownEvaluation(SimulationEntityGUID simulationEntityGuid, string propertyName, BreakdownOptions options);

		PropertyBreakdownAsyncOperation GetPropertyBreakdownEvaluation(SimulationEntityGUID simulationEntityGuid, string propertyName, string subPropertyName, BreakdownOptions options);

		/// <summary>
		/// The breakdown of a sub-property of propertyName, with no breakdown option.
		/// </summary>
		PropertyBreakdownAsyncOperation GetPropertyBreakdownEvaluation(SimulationEntityGUID simulationEntityGuid, string propertyName, string subPropertyName);

		/// <summary>
		/// Placement is asked for by settlement GUID, tile index and extension definition name.
		/// </summary>
		DistrictPlacementBreakdownAsyncOperation GetDistrictPlacementBreakdownEvaluation(SimulationEntityGUID settlementGuid, int tileIndex, StaticString extensionDefinition);

		DistrictFortificationBreakdownAsyncOperation GetDistrictFortificationBreakdownEvaluation(SimulationEntityGUID settlementGuid, SimulationEntityGUID districtGuid);

		DiplomaticMoraleDetailsAsyncOperation GetDiplomaticMoraleDetailsAsyncOperation(int myEmpireIndex, int otherEmpireIndex);

		CostModifierAsyncOperation GetCostModifierAsyncOperation(CostModifierDefinition costModifierDefinition);

		ConstructibleResourcePrerequisiteAsyncOperation GetConstructibleResourcePrerequisiteAsyncOperation(ConstructibleDefinition constructibleDefinition, int empireIndex);

		ConstructibleDistrictPrerequisitesAsyncOperation GetConstructibleDistrictPrerequisitesAsyncOperation(SimulationEntityGUID settlementGUID, StaticString definitionName);

		ReligionDetailsAsyncOperation GetReligionDetailsAsyncOperation(int religionIndex);

		FaithBreakdownAsyncOperation GetFaithBreakdownAsyncOperation(int religionIndex, int territoryIndex);

		/// <summary>
		/// Three overloads share a culture index; the first adds a territory index, the second a
		/// settlement GUID, and the third adds nothing.
		/// </summary>
		InfluenceBreakdownAsyncOperation GetInfluenceBreakdownAsyncOperation(int cultureIndex, int territoryIndex);

		InfluenceBreakdownAsyncOperation GetInfluenceBreakdownAsyncOperation(int cultureIndex, SimulationEntityGUID settlementGuid);

		InfluenceBreakdownAsyncOperation GetInfluenceBreakdownAsyncOperation(int cultureIndex);

		VeterancyEffectsAsyncOperation GetVeterancyEffectsAsyncOperation(SimulationEntityGUID unitGuid);

		MinorFactionRelationEvaluationAsyncOperation GetMinorFactionRelationEvaluationAsyncOperation(int minorFactionIndex, int patronIndex);

		NarrativeEventChoiceIdeologyEffectsAsyncOperation GetNarrativeEventChoiceIdeologyEffectsAsyncOperation(int majorEmpireIndex, NarrativeEventChoice narrativeEventChoice);

		RequestTooltipAsyncOperation GetRequestTooltipAsyncOperation(Request request);
	}
}
