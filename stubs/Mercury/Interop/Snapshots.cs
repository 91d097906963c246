// Stand-in for the game's interop type Snapshots.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static partial class Snapshots
	{
		public static AdministrativeCenterSnapshot AdministrativeCenterSnapshot = new AdministrativeCenterSnapshot();

		public static AffinityPanelSnapshot AffinityPanelSnapshot = new AffinityPanelSnapshot();

		public static AirStrikeReportSnapshot AirStrikeReportSnapshot = new AirStrikeReportSnapshot();

		public static AllMilitaryForcesWindowSnapshot AllMilitaryForcesWindowSnapshot = new AllMilitaryForcesWindowSnapshot();

		public static AllSettlementsWindowSnapshot AllSettlementsWindowSnapshot = new AllSettlementsWindowSnapshot();

		public static ArmyCursorSnapshot ArmyCursorSnapshot = new ArmyCursorSnapshot();

		public static ArmyCutForestCursorSnapshot ArmyCutForestCursorSnapshot = new ArmyCutForestCursorSnapshot();

		public static ArtificialWondersSnapshot ArtificialWondersSnapshot = new ArtificialWondersSnapshot();

		public static ArtilleryStrikeReportSnapshot ArtilleryStrikeReportSnapshot = new ArtilleryStrikeReportSnapshot();

		public static BattleContenderSnapshot BattleContenderSnapshot = new BattleContenderSnapshot();

		public static BattleExternalSupportCursorSnapshot BattleExternalSupportCursorSnapshot = new BattleExternalSupportCursorSnapshot();

		public static BattleExternalSupportSnapshot BattleExternalSupportSnapshot = new BattleExternalSupportSnapshot();

		public static BattleReinforcementSnapshot BattleReinforcementSnapshot = new BattleReinforcementSnapshot();

		public static BattleReportSnapshot BattleReportSnapshot = new BattleReportSnapshot();

		public static BombardmentAftermathSnapshot BombardmentAftermathSnapshot = new BombardmentAftermathSnapshot();

		public static CameraSequenceSnapshot CameraSequenceSnapshot = new CameraSequenceSnapshot();

		public static CivicsScreenSnapshot CivicsScreenSnapshot = new CivicsScreenSnapshot();

		public static CivilizationEvolutionsScreenSnapshot CivilizationEvolutionsScreenSnapshot = new CivilizationEvolutionsScreenSnapshot();

		public static CivilizationSnapshot CivilizationSnapshot = new CivilizationSnapshot();

		public static CleanRuinPlacementCursorSnapshot CleanRuinPlacementCursorSnapshot = new CleanRuinPlacementCursorSnapshot();

		public static CulturalAffinityCursorSnapshot CulturalAffinityCursorSnapshot = new CulturalAffinityCursorSnapshot();

		public static CulturalOsmosisSnapshot CulturalOsmosisSnapshot = new CulturalOsmosisSnapshot();

		public static DestinationAirportSelectionCursorSnapshot DestinationAirportSelectionCursorSnapshot = new DestinationAirportSelectionCursorSnapshot();

		public static DiplomaticCursorSnapshot DiplomaticCursorSnapshot = new DiplomaticCursorSnapshot();

		public static DiplomaticSnapshot DiplomaticSnapshot = new DiplomaticSnapshot();

		public static DiplomaticSurrenderSnapshot DiplomaticSurrenderSnapshot = new DiplomaticSurrenderSnapshot();

		public static DistrictPlacementCursorSnapshot DistrictPlacementCursorSnapshot = new DistrictPlacementCursorSnapshot();

		public static EmpireNameSnapshot EmpireNameSnapshot = new EmpireNameSnapshot();

		public static EmpireWideConstructionPlacementCursorSnapshot EmpireWideConstructionPlacementCursorSnapshot = new EmpireWideConstructionPlacementCursorSnapshot();

		public static EndGameSnapshot EndGameSnapshot = new EndGameSnapshot();

		public static ExpansionistStealTerritorySnapshot ExpansionistStealTerritorySnapshot = new ExpansionistStealTerritorySnapshot();

		public static FameSnapshot FameSnapshot = new FameSnapshot();

		public static GameSnapshot GameSnapshot = new GameSnapshot();

		public static GameStatisticsSnapshot GameStatisticsSnapshot = new GameStatisticsSnapshot();

		public static GiveCampCursorSnapshot GiveCampCursorSnapshot = new GiveCampCursorSnapshot();

		public static InGameOptionSnapshot InGameOptionSnapshot = new InGameOptionSnapshot();

		public static LocalToMinorRelationSnapshot LocalToMinorRelationSnapshot = new LocalToMinorRelationSnapshot();

		public static MinorFactionFloatingWindowSnapshot MinorFactionFloatingWindowSnapshot = new MinorFactionFloatingWindowSnapshot();

		public static MinorPatronageSnapshot MinorPatronageSnapshot = new MinorPatronageSnapshot();

		public static NarratorSnapshot NarratorSnapshot = new NarratorSnapshot();

		public static NotificationBannerSnapshot NotificationBannerSnapshot = new NotificationBannerSnapshot();

		public static NuclearStrikeSnapshot NuclearStrikeSnapshot = new NuclearStrikeSnapshot();

		public static PathCuriosityEditorSnapshot PathCuriosityEditorSnapshot = new PathCuriosityEditorSnapshot();

		public static PingSnapshot PingSnapshot = new PingSnapshot();

		public static PollutionSnapshot PollutionSnapshot = new PollutionSnapshot();

		public static void Present()
		{
		}

		public static PresentationFimsControllerSnapshot PresentationFimsControllerSnapshot = new PresentationFimsControllerSnapshot();

		public static RansackCursorSnapshot RansackCursorSnapshot = new RansackCursorSnapshot();

		public static ReligionCursorSnapshot ReligionCursorSnapshot = new ReligionCursorSnapshot();

		public static ReligionScreenSnapshot ReligionScreenSnapshot = new ReligionScreenSnapshot();

		public static ReligionSnapshot ReligionSnapshot = new ReligionSnapshot();

		public static ReligionTerritoryBlobSnapshot ReligionTerritoryBlobSnapshot = new ReligionTerritoryBlobSnapshot();

		public static ReligionUISnapshot ReligionUISnapshot = new ReligionUISnapshot();

		public static ResourceDepositInvestmentCursorSnapshot ResourceDepositInvestmentCursorSnapshot = new ResourceDepositInvestmentCursorSnapshot();

		public static RevolutionImmersiveSnapshot RevolutionImmersiveSnapshot = new RevolutionImmersiveSnapshot();

		public static SandboxSnapshot SandboxSnapshot = new SandboxSnapshot();

		public static ScenarioEditionDiplomacySnapshot ScenarioEditionDiplomacySnapshot = new ScenarioEditionDiplomacySnapshot();

		public static ScenarioEditionSnapshot ScenarioEditionSnapshot = new ScenarioEditionSnapshot();

		public static ScenarioEditionTechnologySnapshot ScenarioEditionTechnologySnapshot = new ScenarioEditionTechnologySnapshot();

		public static ScenarioSnapshot ScenarioSnapshot = new ScenarioSnapshot();

		public static SettlementCursorSnapshot SettlementCursorSnapshot = new SettlementCursorSnapshot();

		public static SettlementPlacementCursorSnapshot SettlementPlacementCursorSnapshot = new SettlementPlacementCursorSnapshot();

		public static SocietyCursorSnapshot SocietyCursorSnapshot = new SocietyCursorSnapshot();

		public static SquadronCursorSnapshot SquadronCursorSnapshot = new SquadronCursorSnapshot();

		public static StateShareSnapshot StateShareSnapshot = new StateShareSnapshot();

		public static StealTerritoryCursorSnapshot StealTerritoryCursorSnapshot = new StealTerritoryCursorSnapshot();

		public static TechnologyScreenSnapshot TechnologyScreenSnapshot = new TechnologyScreenSnapshot();

		public static TerraformationPlacementCursorSnapshot TerraformationPlacementCursorSnapshot = new TerraformationPlacementCursorSnapshot();

		public static TerritoryGraphSnapshot TerritoryGraphSnapshot = new TerritoryGraphSnapshot();

		public static TradeAvailableSnapshot TradeAvailableSnapshot = new TradeAvailableSnapshot();

		public static TradeNodeSnapshot TradeNodeSnapshot = new TradeNodeSnapshot();

		public static TradeSnapshot TradeSnapshot = new TradeSnapshot();

		public static TrainStationPlacementCursorSnapshot TrainStationPlacementCursorSnapshot = new TrainStationPlacementCursorSnapshot();

		public static TurnTimerControllerSnapshot TurnTimerControllerSnapshot = new TurnTimerControllerSnapshot();

		public static TutorialSnapshot TutorialSnapshot = new TutorialSnapshot();

		public static WorldSnapshot WorldSnapshot = new WorldSnapshot();

		public static ZoneOfControlSnapshot ZoneOfControlSnapshot = new ZoneOfControlSnapshot();
	}
}
