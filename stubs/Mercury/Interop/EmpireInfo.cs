// Stand-in for the game's interop type EmpireInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireInfo
	{
		public EmpireInfo()
		{
			this = (EmpireInfo)Snapshot.Blank(this);
		}

		public Cyrotor.Mercury.Data.AI.Archetype Archetypes;

		public Cyrotor.FixedPoint ArmyCount;

		public int ArmyMaximumSize;

		public int ArmyReinforcementCap;

		public int ArmySettleCampInstantUnitCost;

		public Cyrotor.Mercury.Interop.AvailableSiegeUnitInfo AvailableSiegeUnit;

		public int AvailableTechnologiesCount;

		public Cyrotor.StaticString AvatarCostumeAffinity;

		public int BaseLineFameRank;

		public bool BattleAutoDeploy;

		public Cyrotor.Mercury.Data.AI.Bias Biases;

		public bool CanAffordEnactCivic;

		public Cyrotor.FixedPoint CancelCivicInfluenceCost;

		public int CapitalSettlementIndex;

		public int CityCap;

		public int CityCount;

		public Cyrotor.FixedPoint CityCountingTowardCap;

		public int CityInConstructionCount;

		public Cyrotor.FixedPoint ComputeFameRewardWithBonus(object arg0)
		{
			return default(Cyrotor.FixedPoint);
		}

		public int CrisisInfoIndex;

		public Cyrotor.FixedPoint CulturalInfluenceCityCapUpkeep;

		public Cyrotor.StaticString CurrentEraDefinitionName;

		public Cyrotor.StaticString CurrentFactionDefinitionName;

		public int CurrentFameRank;

		public Cyrotor.Mercury.Interop.TechnologyInfo CurrentTechnologyInfo;

		public bool DelayActionInBattle;

		public int DetectionBits;

		public Cyrotor.Mercury.Interop.EmpireEndGameStatus EmpireEndGameStatus;

		public byte EmpireIndex;

		public Cyrotor.FixedPoint EmpireStability;

		public Cyrotor.StaticString EmpireStabilityDefinitionName;

		public Cyrotor.FixedPoint EnactCivicInfluenceCost;

		public Cyrotor.StaticString EraDefinitionName;

		public int EraIndex;

		public Cyrotor.Mercury.Interop.EraStarCatchupInfo EraStarCatchupInfo;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.EraStarInfo> EraStarInfo;

		public Cyrotor.FixedPoint EraStarsCount;

		public int EraStarsRequirement;

		public Cyrotor.Mercury.Simulation.SimulationEntityExoticAbilityFlag ExoticAbilityFlags;

		public Cyrotor.Mercury.Simulation.ExoticDiplomaticAbility ExoticDiplomaticAbilityFlags;

		public int ExplorationBits;

		public Cyrotor.StaticString[] FactionDefinitionNames;

		public Cyrotor.FixedPoint FameStock;

		public static class Flags
		{
			public const Cyrotor.Mercury.Interop.EmpireMiscFlags None = Cyrotor.Mercury.Interop.EmpireMiscFlags.None;
			public const Cyrotor.Mercury.Interop.EmpireMiscFlags HasChosenFavoredTenet = Cyrotor.Mercury.Interop.EmpireMiscFlags.HasChosenFavoredTenet;
			public const Cyrotor.Mercury.Interop.EmpireMiscFlags IsLastTechProducedScience = Cyrotor.Mercury.Interop.EmpireMiscFlags.IsLastTechProducedScience;
		}

		public int GodCityCap;

		public Cyrotor.Mercury.Interop.IdeologyInfo IdeologyInfo;

		public Cyrotor.FixedPoint InfluenceNet;

		public Cyrotor.FixedPoint InfluenceStock;

		public bool IsAlive;

		public bool IsControlledByHuman;

		public bool IsInBattle;

		public bool IsInRevolution;

		public bool IsNextFactionConfirmed;

		public bool IsNomadic;

		public bool IsPeaceful;

		public bool IsReady;

		public Cyrotor.FixedPoint KnowledgeStock;

		public Cyrotor.FixedPoint LuxuryResourceAccessCount;

		public Cyrotor.Mercury.Interop.MinorFactionStatuses MinorFactionStatus;

		public static class Misc
		{
			public const Cyrotor.Mercury.Interop.EmpireMiscFlags PendingFoundReligionOver = Cyrotor.Mercury.Interop.EmpireMiscFlags.PendingFoundReligionOver;
		}

		public Cyrotor.Mercury.Interop.EmpireMiscFlags MiscFlags;

		public Cyrotor.FixedPoint MoneyNet;

		public Cyrotor.FixedPoint MoneyStock;

		public Cyrotor.StaticString NavalTransportName;

		public Cyrotor.StaticString NextFactionName;

		public int NextUnlockedFactionsCount;

		public int NumberOfAvailableCivics;

		public int PollutionNet;

		public int PollutionStock;

		public UnityEngine.Color PrimaryColor;

		public int ReligionIndex;

		public Cyrotor.FixedPoint RemainingLifeTimeInTurns;

		public Cyrotor.FixedPoint ResearchNet;

		public Cyrotor.FixedPoint ResearchStock;

		public int ResearchedTechnologiesCount;

		public Cyrotor.Mercury.Interop.ResourceInfo[] ResourceInfo;

		public Cyrotor.FixedPoint RevolutionPointNet;

		public Cyrotor.FixedPoint RevolutionPointThreshold;

		public int RevolutionRemainingTurns;

		public Cyrotor.FixedPoint RevolutionPointStock;

		public UnityEngine.Color SecondaryColor;

		public Cyrotor.FixedPoint SettlementCount;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGuid;

		public int SortedArmyGUIDsLength;

		public int SortedSettlementGUIDsLength;

		public int SortedSquadronGUIDsLength;

		public Cyrotor.FixedPoint StrategicResourceAccessCount;

		public Cyrotor.FixedPoint SumOfPopulation;

		public UnityEngine.Color TertiaryColor;

		public int TileIndex;

		public bool TryGetEraStarInfo(Cyrotor.Mercury.Data.Simulation.GameplayOrientation arg0, out Cyrotor.Mercury.Interop.EraStarInfo arg1)
		{
			arg1 = default(Cyrotor.Mercury.Interop.EraStarInfo);
			return default(bool);
		}

		public Cyrotor.Mercury.Interop.ResourceAccessInfo[] UseAirportResourceAccess;

		public int VisibilityBits;

		public Cyrotor.FixedPoint WonderCulturalThreshold;
	}
}
