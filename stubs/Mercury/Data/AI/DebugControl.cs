// Stand-in for the game's AI data DebugControl.
namespace Cyrotor.Mercury.Data.AI
{
	public static class DebugControl
	{
		public enum DiplomaticAnalysisType
		{
			None = 0,
			RelationState = 1,
			RapportScore = 2,
			SuperiorityScore = 3,
		}

		public static Cyrotor.Mercury.WorldPosition CursorPosition = Cyrotor.Mercury.WorldPosition.Invalid;

		public enum DebuggerType
		{
			None = 0,
			ChokePoint = 1,
			ShallowWater = 2,
			Territory = 3,
			Military = 4,
			Army = 5,
			Terrain = 6,
			Adjacency = 7,
			City = 8,
			Ocean = 9,
			Battle = 10,
			Fortification = 11,
			Diplomacy = 12,
			Visibility = 13,
		}

		public enum TerritoryAnalysisType
		{
			None = 0,
			MilitaryFims = 1,
			EconomyFims = 2,
			PolitricFims = 3,
			HappinessFims = 4,
			Expansion = 5,
			Exploration = 6,
			ArmyThreat = 7,
			GroundArmyCount = 8,
			NavalArmyCount = 9,
			Strategic = 10,
			Importance = 11,
			CultureNeed = 12,
			FaithNeed = 13,
			ColonizationNeed = 14,
			TopologyNeed = 15,
			NewCityNeed = 16,
			Development = 17,
			LandmassDistance = 18,
		}

		public static Newtonsoft.Json.Linq.JObject ArmyRequestResult;
		public static Cyrotor.Mercury.Simulation.ActionDebugInfo BattleActionToHighlight;
		public static bool CanLostAtSea;
		public static Newtonsoft.Json.Linq.JObject DiplomacyRequestResult;
		public static int DiplomaticAnalysisEmpireIndex;
		public static bool IncludeCloseBorder;
		public static bool LandUnit;
		public static Newtonsoft.Json.Linq.JObject MilitaryRequestResult;
		public static int SettlementComputeOrder;
		public static bool SettlementComputeOrderAtMax;
		public static Newtonsoft.Json.Linq.JObject SettlementRequestResult;
		public static Newtonsoft.Json.Linq.JObject TerritoryRequestResult;
		public static bool UpdatePresentationDebugger;
		public static Newtonsoft.Json.Linq.JArray VisibilityRequestResult;
		public static Cyrotor.Mercury.Data.AI.DebugControl.DebuggerType WantedDebugger;
		public static Cyrotor.Mercury.Data.AI.DebugControl.DiplomaticAnalysisType WantedDiplomaticAnalaysis;
		public static Cyrotor.Mercury.Data.AI.DebugControl.TerritoryAnalysisType WantedTerritoryAnalysis;
	}
}
