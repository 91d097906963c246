// Stand-in for the game's interop type EmpireInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireInfo
	{
		public Cyrotor.Mercury.Data.AI.Archetype Archetypes;

		public Cyrotor.Mercury.FixedPoint ArmyCount;

		public int ArmyMaximumSize;

		public object ArmyReinforcementCap;

		public int ArmySettleCampInstantUnitCost;

		public object AvailableSiegeUnit;

		public int AvailableTechnologiesCount;

		public Cyrotor.StaticString AvatarCostumeAffinity;

		public object BaseLineFameRank;

		public bool BattleAutoDeploy;

		public Cyrotor.Mercury.Data.AI.Bias Biases;

		public bool CanAffordEnactCivic;

		public Cyrotor.Mercury.FixedPoint CancelCivicInfluenceCost;

		public int CapitalSettlementIndex;

		public int CityCap;

		public int CityCount;

		public Cyrotor.Mercury.FixedPoint CityCountingTowardCap;

		public int CityInConstructionCount;

		public Cyrotor.Mercury.FixedPoint ComputeFameRewardWithBonus(Cyrotor.Mercury.FixedPoint arg0)
		{
			return default(Cyrotor.Mercury.FixedPoint);
		}

		public int CrisisInfoIndex;

		public Cyrotor.Mercury.FixedPoint CulturalInfluenceCityCapUpkeep;

		public Cyrotor.StaticString CurrentEraDefinitionName;

		public Cyrotor.StaticString CurrentFactionDefinitionName;

		public int CurrentFameRank;

		public Cyrotor.Mercury.Interop.TechnologyInfo CurrentTechnologyInfo;

		public bool DelayActionInBattle;

		public int DetectionBits;

		public Cyrotor.Mercury.Interop.EmpireEndGameStatus EmpireEndGameStatus;

		public int EmpireIndex;

		public Cyrotor.Mercury.FixedPoint EmpireStability;

		public Cyrotor.StaticString EmpireStabilityDefinitionName;

		public Cyrotor.Mercury.FixedPoint EnactCivicInfluenceCost;

		public Cyrotor.StaticString EraDefinitionName;

		public int EraIndex;

		public Cyrotor.Mercury.Interop.EraStarCatchupInfo EraStarCatchupInfo;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.EraStarInfo> EraStarInfo;

		public Cyrotor.Mercury.FixedPoint EraStarsCount;

		public int EraStarsRequirement;

		public object ExoticAbilityFlags;

		public object ExoticDiplomaticAbilityFlags;

		public int ExplorationBits;

		public Cyrotor.StaticString[] FactionDefinitionNames;

		public Cyrotor.Mercury.FixedPoint FameStock;

		public static object Flags;

		public int GodCityCap;

		public Cyrotor.Mercury.Interop.IdeologyInfo IdeologyInfo;

		public Cyrotor.Mercury.FixedPoint InfluenceNet;

		public Cyrotor.Mercury.FixedPoint InfluenceStock;

		public bool IsAlive;

		public bool IsControlledByHuman;

		public bool IsInBattle;

		public bool IsInRevolution;

		public bool IsNextFactionConfirmed;

		public bool IsNomadic;

		public bool IsPeaceful;

		public bool IsReady;

		public Cyrotor.Mercury.FixedPoint KnowledgeStock;

		public Cyrotor.Mercury.FixedPoint LuxuryResourceAccessCount;

		public System.Enum MinorFactionStatus;

		public static object Misc;

		public int MiscFlags;

		public Cyrotor.Mercury.FixedPoint MoneyNet;

		public Cyrotor.Mercury.FixedPoint MoneyStock;

		public Cyrotor.StaticString NavalTransportName;

		public Cyrotor.StaticString NextFactionName;

		public int NextUnlockedFactionsCount;

		public Cyrotor.Mercury.FixedPoint NumberOfAvailableCivics;

		public object PersonaStrengthDefinitions;

		public int PollutionNet;

		public int PollutionStock;

		public UnityEngine.Color PrimaryColor;

		public int ReligionIndex;

		public Cyrotor.Mercury.FixedPoint RemainingLifeTimeInTurns;

		public Cyrotor.Mercury.FixedPoint ResearchNet;

		public Cyrotor.Mercury.FixedPoint ResearchStock;

		public int ResearchedTechnologiesCount;

		public Cyrotor.Mercury.Interop.ResourceInfo[] ResourceInfo;

		public Cyrotor.Mercury.FixedPoint RevolutionPointNet;

		public Cyrotor.Mercury.FixedPoint RevolutionPointStock;

		public UnityEngine.Color SecondaryColor;

		public Cyrotor.Mercury.FixedPoint SettlementCount;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGuid;

		public Cyrotor.Mercury.FixedPoint StrategicResourceAccessCount;

		public Cyrotor.Mercury.FixedPoint SumOfPopulation;

		public UnityEngine.Color TertiaryColor;

		public object TileIndex;

		public bool TryGetEraStarInfo(Cyrotor.Mercury.Data.Simulation.GameplayOrientation arg0, out Cyrotor.Mercury.Interop.EraStarInfo arg1)
		{
			arg1 = default(Cyrotor.Mercury.Interop.EraStarInfo);
			return default(bool);
		}

		public object UseAirportResourceAccess;

		public int VisibilityBits;

		public Cyrotor.Mercury.FixedPoint WonderCulturalThreshold;

	}
}
