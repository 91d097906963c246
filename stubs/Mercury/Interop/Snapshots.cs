// Stand-in for the game's interop type Snapshots.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static partial class Snapshots
	{
		public static object AdministrativeCenterSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot AffinityPanelSnapshot;

		public static object AirStrikeReportSnapshot;

		public static object AllMilitaryForcesWindowSnapshot;

		public static Cyrotor.Mercury.Interop.AllSettlementsWindowSnapshot AllSettlementsWindowSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot ArmyCursorSnapshot;

		public static object ArmyCutForestCursorSnapshot;

		public static Cyrotor.Mercury.Interop.ArtificialWondersSnapshot ArtificialWondersSnapshot;

		public static object ArtilleryStrikeReportSnapshot;

		public static object BattleContenderSnapshot;

		public static object BattleExternalSupportCursorSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot BattleExternalSupportSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot BattleReinforcementSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot BattleReportSnapshot;

		public static object BombardmentAftermathSnapshot;

		public static object CameraSequenceSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot CivicsScreenSnapshot;

		public static object CivilizationEvolutionsScreenSnapshot;

		public static object CivilizationSnapshot;

		public static Cyrotor.Mercury.Interop.ConstructiblePlacementCursorSnapshot<Cyrotor.Mercury.Interop.PlacementEvaluation> CleanRuinPlacementCursorSnapshot;

		public static object CulturalAffinityCursorSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot CulturalOsmosisSnapshot;

		public static object DestinationAirportSelectionCursorSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot DiplomaticCursorSnapshot;

		public static Cyrotor.Mercury.Interop.DiplomaticSnapshot DiplomaticSnapshot;

		public static object DiplomaticSurrenderSnapshot;

		public static Cyrotor.Mercury.Interop.ConstructiblePlacementCursorSnapshot<Cyrotor.Mercury.Interop.DistrictPlacementEvaluation> DistrictPlacementCursorSnapshot;

		public static object EmpireNameSnapshot;

		public static Cyrotor.Mercury.Interop.ConstructiblePlacementCursorSnapshot<Cyrotor.Mercury.Interop.DistrictPlacementEvaluation> EmpireWideConstructionPlacementCursorSnapshot;

		public static object EndGameSnapshot;

		public static object ExpansionistStealTerritorySnapshot;

		public static object FameSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot GameSnapshot;

		public static object GameStatisticsSnapshot;

		public static object GiveCampCursorSnapshot;

		public static object InGameOptionSnapshot;

		public static object LocalToMinorRelationSnapshot;

		public static object MinorFactionFloatingWindowSnapshot;

		public static object MinorPatronageSnapshot;

		public static object NarratorSnapshot;

		public static object NotificationBannerSnapshot;

		public static object NuclearStrikeSnapshot;

		public static object PathCuriosityEditorSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot<Cyrotor.Mercury.Interop.PingSnapshot.Data> PingSnapshot;

		public static Cyrotor.Mercury.Interop.PollutionSnapshot PollutionSnapshot;

		public static void Present()
		{
		}

		public static object PresentationFimsControllerSnapshot;

		public static object RansackCursorSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot ReligionCursorSnapshot;

		public static object ReligionScreenSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot ReligionSnapshot;

		public static object ReligionTerritoryBlobSnapshot;

		public static object ReligionUISnapshot;

		public static object ResourceDepositInvestmentCursorSnapshot;

		public static object RevolutionImmersiveSnapshot;

		public static object SandboxSnapshot;

		public static object ScenarioEditionDiplomacySnapshot;

		public static object ScenarioEditionSnapshot;

		public static object ScenarioEditionTechnologySnapshot;

		public static object ScenarioSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot SettlementCursorSnapshot;

		public static object SettlementPlacementCursorSnapshot;

		public static object SocietyCursorSnapshot;

		public static object SquadronCursorSnapshot;

		public static object StateShareSnapshot;

		public static object StealTerritoryCursorSnapshot;

		public static object TechnologyScreenSnapshot;

		public static Cyrotor.Mercury.Interop.ConstructiblePlacementCursorSnapshot<Cyrotor.Mercury.Interop.PlacementEvaluation> TerraformationPlacementCursorSnapshot;

		public static object TerritoryGraphSnapshot;

		public static object TradeAvailableSnapshot;

		public static object TradeNodeSnapshot;

		public static Cyrotor.Mercury.Interop.Snapshot TradeSnapshot;

		public static object TrainStationPlacementCursorSnapshot;

		public static Cyrotor.Mercury.Interop.TurnTimerControllerSnapshot TurnTimerControllerSnapshot;

		public static object TutorialSnapshot;

		public static object WorldSnapshot;

		public static object ZoneOfControlSnapshot;

	}
}
