// Stand-in for the game's interop type EmpireInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EmpireInfo
	{
		public object Archetypes;

		public Cyrotor.Mercury.FixedPoint ArmyCount;

		public int ArmyMaximumSize;

		public object AvailableSiegeUnit;

		public object Biases;

		public bool CanAffordEnactCivic;

		public object CancelCivicInfluenceCost;

		public int CapitalSettlementIndex;

		public int CityCap;

		public Cyrotor.Mercury.FixedPoint CityCount;

		public Cyrotor.Mercury.FixedPoint CityCountingTowardCap;

		public int CityInConstructionCount;

		public int CrisisInfoIndex;

		public object CulturalInfluenceCityCapUpkeep;

		public string CurrentFactionDefinitionName;

		public Cyrotor.Mercury.Interop.TechnologyInfo CurrentTechnologyInfo;

		public int DetectionBits;

		public int EmpireIndex;

		public Cyrotor.Mercury.FixedPoint EmpireStability;

		public object EmpireStabilityDefinitionName;

		public Cyrotor.Mercury.FixedPoint EnactCivicInfluenceCost;

		public object EraDefinitionName;

		public int EraIndex;

		public Cyrotor.Mercury.Interop.EraStarCatchupInfo EraStarCatchupInfo;

		public Cyrotor.Mercury.Interop.ArrayWithFrame<Cyrotor.Mercury.Interop.EraStarInfo> EraStarInfo;

		public Cyrotor.Mercury.FixedPoint EraStarsCount;

		public int EraStarsRequirement;

		public object ExoticAbilityFlags;

		public object ExoticDiplomaticAbilityFlags;

		public int ExplorationBits;

		public object FactionDefinitionNames;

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

		public object NavalTransportName;

		public object NextFactionName;

		public int NextUnlockedFactionsCount;

		public int NumberOfAvailableCivics;

		public object PersonaStrengthDefinitions;

		public int PollutionNet;

		public object PollutionStock;

		public object PrimaryColor;

		public int ReligionIndex;

		public Cyrotor.Mercury.FixedPoint RemainingLifeTimeInTurns;

		public Cyrotor.Mercury.FixedPoint ResearchNet;

		public Cyrotor.Mercury.FixedPoint ResearchStock;

		public int ResearchedTechnologiesCount;

		public Cyrotor.Mercury.Interop.ResourceInfo[] ResourceInfo;

		public Cyrotor.Mercury.FixedPoint RevolutionPointNet;

		public Cyrotor.Mercury.FixedPoint RevolutionPointStock;

		public object SecondaryColor;

		public Cyrotor.Mercury.FixedPoint SettlementCount;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGuid;

		public Cyrotor.Mercury.FixedPoint StrategicResourceAccessCount;

		public Cyrotor.Mercury.FixedPoint SumOfPopulation;

		public object TertiaryColor;

		public object TileIndex;

		public void TryGetEraStarInfo(object arg0, ref Cyrotor.Mercury.Interop.EraStarInfo arg1)
		{
		}

		public int VisibilityBits;

		public int WonderCulturalThreshold;

	}
}
