/*
 * Small provider interfaces, each exposing only getters, through which tooltips read the values
 * they need, plus a flags enum that selects forwarded resources. Values range from GUIDs and
 * indices to fixed-point amounts, definitions and interop structs. Three providers extend a base
 * one to pair a current value with an update (agreements, badges, diplomatic state type), so one
 * object can serve both. An implementer can take on several of these interfaces at once.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	/// <summary>
	/// All is 0x3, the union of Strategic (0x1) and Luxury (0x2). None is zero, so HasFlag(None) is
	/// true for any value.
	/// </summary>
	[Flags]
	public enum ForwardedResourcesMode
	{
		None = 0x0,
		Strategic = 0x1,
		Luxury = 0x2,
		All = 0x3
	}

	public interface IArmyGUIDProvider
	{
		SimulationEntityGUID ArmyGUID { get; }
	}

	public interface IBreakdownOptionsProvider
	{
		BreakdownOptions Options { get; }
	}

	public interface ICivicChoiceProvider
	{
		CivicChoice CivicChoice { get; }
	}

	public interface IConstructibleDefinitionNameProvider
	{
		Cyrotor.StaticString ConstructibleDefinitionName { get; }
	}

	public interface IConstructibleDefinitionProvider
	{
		ConstructibleDefinition ConstructibleDefinition { get; }
	}

	/// <summary>
	/// Production state of a constructible: base duration and remaining turns, current and next
	/// progress percentages, production invested against production cost, and queued and frozen
	/// flags.
	/// </summary>
	public interface IConstructibleDurationProvider
	{
		int BaseDuration { get; }

		int RemainingProductionTurn { get; }

		Cyrotor.FixedPoint CurrentProgressPercent { get; }

		Cyrotor.FixedPoint NextProgressPercent { get; }

		Cyrotor.FixedPoint ProductionInvested { get; }

		Cyrotor.FixedPoint ProductionCost { get; }

		bool IsQueued { get; }

		bool IsFrozen { get; }
	}

	public interface ICostModifierProvider
	{
		CostModifierDefinition CostModifierDefinition { get; }
	}

	public interface ICulturalProximityProvider
	{
		Cyrotor.FixedPoint Value { get; }

		Cyrotor.StaticString CulturalProximityDefinitionName { get; }
	}

	public interface ICultureCostProvider
	{
		Cyrotor.FixedPoint CultureInstantCost { get; }

		bool CanAffordCultureCost { get; }
	}

	public interface ICultureIndexProvider
	{
		int CultureIndex { get; }
	}

	public interface ICultureProvider
	{
		Cyrotor.FixedPoint CultureStock { get; }

		Cyrotor.FixedPoint CultureNet { get; }
	}

	public interface IDebugInfoProvider
	{
		string DebugInfo { get; }
	}

	public interface IDescriptionProvider
	{
		string Description { get; }
	}

	public interface IDiplomacyAbilityBonusProvider
	{
		int Level { get; }

		AgreementCategory Category { get; }
	}

	/// <summary>
	/// Diplomatic AI attitude: behaviour state, superiority score, trust trend, and feedback
	/// entries accompanied by a separate FeedbackEntriesLength count.
	/// </summary>
	public interface IDiplomaticAIAttitudeProvider
	{
		Cyrotor.Mercury.Data.AI.AIBehaviourState BehaviourState { get; }

		float SuperiorityScore { get; }

		Cyrotor.Mercury.Data.AI.RelationTendency TrustTrend { get; }

		Cyrotor.Mercury.Data.AI.DiplomaticScoreModifierEntry[] FeedbackEntries { get; }

		int FeedbackEntriesLength { get; }
	}

	public interface IDiplomaticAgreementsProvider
	{
		/// <summary>
		/// Returned by ref, so callers reach the provider's stored Agreements struct rather than a
		/// copy.
		/// </summary>
		ref Interop.Agreements Agreements { get; }
	}

	/// <summary>
	/// Adds a second ref property of the same Agreements type for the updated agreements, next to
	/// the current ones from the base interface.
	/// </summary>
	public interface IDiplomaticAgreementsUpdatesProvider : IDiplomaticAgreementsProvider
	{
		ref Interop.Agreements AgreementsUpdates { get; }
	}

	public interface IDiplomaticBadgesProvider
	{
		int[] Badges { get; }
	}

	/// <summary>
	/// Adds an update array of the same int element type alongside the current badges.
	/// </summary>
	public interface IDiplomaticBadgesUpdateProvider : IDiplomaticBadgesProvider
	{
		int[] BadgesUpdates { get; }
	}

	public interface IDiplomaticDemandInfoProvider
	{
		Interop.DiplomaticDemandInfo DiplomaticDemandInfo { get; }
	}

	/// <summary>
	/// Names the two empires of a morale breakdown by index.
	/// </summary>
	public interface IDiplomaticMoraleDetailsProvider
	{
		int MyEmpireIndex { get; }

		int OtherEmpireIndex { get; }
	}

	public interface IDiplomaticStateTypeProvider
	{
		DiplomaticStateType StateType { get; }
	}

	/// <summary>
	/// Adds the updated diplomatic state type next to the current one from the base interface.
	/// </summary>
	public interface IDiplomaticStateTypeUpdateProvider : IDiplomaticStateTypeProvider
	{
		DiplomaticStateType StateTypeUpdate { get; }
	}

	public interface IEffectsProvider
	{
		DatatableElementReference[] EffectDescriptorReferences { get; }
	}

	public interface IEmpireGUIDProvider
	{
		SimulationEntityGUID EmpireGUID { get; }
	}

	public interface IEmpireIndexProvider
	{
		int EmpireIndex { get; }
	}

	public interface IEmpireInfoProvider
	{
		Interop.EmpireInfo EmpireInfo { get; }
	}

	public interface IEraStarInfoProvider
	{
		/// <summary>
		/// Nullable, so an implementer can report that no era star info is available.
		/// </summary>
		Interop.EraStarInfo? EraStarInfo { get; }
	}

	public interface IExploitationRuleProvider
	{
		ExploitationRuleDefinition ExploitationRuleDefinition { get; }
	}

	public interface IFactionTraitProvider
	{
		FactionTrait FactionTrait { get; }
	}

	public interface IFailuresProvider
	{
		string Failures { get; }
	}
}
