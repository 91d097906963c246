// Stand-in for the game's interop notification data types: each one is a notification data.
namespace Cyrotor.Mercury.Interop
{
	public partial struct AllianceBrokenNotificationData : INotificationData
	{
	}

	public partial struct AllianceEndedBetweenThirdPartiesNotificationData : INotificationData
	{
	}

	public partial struct AllianceStartedNotificationData : INotificationData
	{
	}

	public partial struct ArmyLostAtSeaDestroyedNotificationData : INotificationData
	{
	}

	public partial struct ArmyLostAtSeaNotificationData : INotificationData
	{
	}

	public partial struct ArmyRetreatDestroyedNotificationData : INotificationData
	{
	}

	public partial struct ArmyStartsStealingTerritoryNotificationData : INotificationData
	{
	}

	public partial struct ArmyTrespassingDestroyedNotificationData : INotificationData
	{
	}

	public partial struct ArtificialWonderCompletedByYouNotificationData : INotificationData
	{
	}

	public partial struct ArtificialWonderDestroyedNotificationData : INotificationData
	{
	}

	public partial struct ArtificialWonderUnlockedNotificationData : INotificationData
	{
	}

	public partial struct BankrupcyStartedNotificationData : INotificationData
	{
	}

	public partial struct BattleAftermathNotificationData : INotificationData
	{
	}

	public partial struct BattleLostNotificationData : INotificationData
	{
	}

	public partial struct BattleWonNotificationData : INotificationData
	{
	}

	public partial struct BombardmentSufferedNotificationData : INotificationData
	{
	}

	public partial struct CanceledNuclearStrikeNotificationData : INotificationData
	{
	}

	public partial struct CityCrisisNotificationData : INotificationData
	{
	}

	public partial struct CityFreedByThirdPartyNotificationData : INotificationData
	{
	}

	public partial struct CityOwnerChangedNotificationData : INotificationData
	{
	}

	public partial struct CityStagnationNotificationData : INotificationData
	{
	}

	public partial struct CityStarvationNotificationData : INotificationData
	{
	}

	public partial struct CityThreatOfStarvationNotificationData : INotificationData
	{
	}

	public partial struct CivicsForcedNotificationData : INotificationData
	{
	}

	public partial struct CivicsPointGainNotificationData : INotificationData
	{
	}

	public partial struct CompetitiveDeedLockedNotificationData : INotificationData
	{
	}

	public partial struct CompetitiveDeedWonByYouNotificationData : INotificationData
	{
	}

	public partial struct CulturalAgreementsDowngradedNotificationData : INotificationData
	{
	}

	public partial struct CulturalConversionEndedNotificationData : INotificationData
	{
	}

	public partial struct CulturalOsmosisEventTriggeredNotificationData : INotificationData
	{
	}

	public partial struct CultureConversionStartedNotificationData : INotificationData
	{
	}

	public partial struct CuriosityCollectedNotificationData : INotificationData
	{
	}

	public partial struct DemandsAcceptedNotificationData : INotificationData
	{
	}

	public partial struct DemandsReceivedNotificationData : INotificationData
	{
	}

	public partial struct DemandsWithdrawnNotificationData : INotificationData
	{
	}

	public partial struct DiplomaticAgreementRefusedNotificationData : INotificationData
	{
	}

	public partial struct DiplomaticAgreementSignedNotificationData : INotificationData
	{
	}

	public partial struct DiplomaticFirstMeetNotificationData : INotificationData
	{
	}

	public partial struct DroppableChestUnlockedNotificationData : INotificationData
	{
	}

	public partial struct EconomicalAgreementsDowngradedNotificationData : INotificationData
	{
	}

	public partial struct EmpireHasBeenEliminatedNotificationData : INotificationData
	{
	}

	public partial struct EndGameApproachingNotificationData : INotificationData
	{
	}

	public partial struct EndGameNotificationData : INotificationData
	{
	}

	public partial struct EraStarUnlockedNotificationData : INotificationData
	{
	}

	public partial struct EventCompleteNotificationData : INotificationData
	{
	}

	public partial struct EventPublishNotificationData : INotificationData
	{
	}

	public partial struct FactionEvolutionNotification : INotificationData
	{
	}

	public partial struct FameChallengeResultNotificationData : INotificationData
	{
	}

	public partial struct FinalEraNotificationData : INotificationData
	{
	}

	public partial struct FiredNuclearStrikeNotificationData : INotificationData
	{
	}

	public partial struct FirstArmyRespawnedNotificationData : INotificationData
	{
	}

	public partial struct FirstNationalProjectFinishedNotificationData : INotificationData
	{
	}

	public partial struct FirstNuclearStrikeNotificationData : INotificationData
	{
	}

	public partial struct ForcedToSurrenderNotificationData : INotificationData
	{
	}

	public partial struct GrievanceAvailableNotificationData : INotificationData
	{
	}

	public partial struct GrievanceForgivenNotificationData : INotificationData
	{
	}

	public partial struct GrievanceRenouncedNotificationData : INotificationData
	{
	}

	public partial struct HolySiteDestroyedNotificationData : INotificationData
	{
	}

	public partial struct InformationAgreementsDowngradedNotificationData : INotificationData
	{
	}

	public partial struct LandmarkDiscoveredNotificationData : INotificationData
	{
	}

	public partial struct MilitaryAgreementsDowngradedNotificationData : INotificationData
	{
	}

	public partial struct MoodMessageNotificationData : INotificationData
	{
	}

	public partial struct NarrativeEventNotificationData : INotificationData
	{
	}

	public partial struct NationalProjectFinishedNotificationData : INotificationData
	{
	}

	public partial struct NationalProjectOwnedFinishedNotificationData : INotificationData
	{
	}

	public partial struct NationalProject_SpaceLaunch_Failure_Data : INotificationData
	{
	}

	public partial struct NationalProject_SpaceLaunch_Success_Data : INotificationData
	{
	}

	public partial struct NaturalWonderDiscoveredNotificationData : INotificationData
	{
	}

	public partial struct NoRemainingCityOrArmyNotificationData : INotificationData
	{
	}

	public partial struct OpponentBadgeUpdatedNotificationData : INotificationData
	{
	}

	public partial struct OpponentMoraleLowNotificationData : INotificationData
	{
	}

	public partial struct OtherEmpireBoughtYouAResourceDepositNotificationData : INotificationData
	{
	}

	public partial struct OtherEmpireInvestedInYourResourceNotificationData : INotificationData
	{
	}

	public partial struct OtherEmpireResignedNotificationData : INotificationData
	{
	}

	public partial struct OtherFactionEvolutionNotification : INotificationData
	{
	}

	public partial struct PollutionAtmosphereIncreasedFirstTimeNotificationData : INotificationData
	{
	}

	public partial struct PollutionAtmosphereIncreasedNotificationData : INotificationData
	{
	}

	public partial struct PollutionTerritoryIncreasedNotificationData : INotificationData
	{
	}

	public partial struct PopulationGainNotificationData : INotificationData
	{
	}

	public partial struct PopulationLossMigrationNotificationData : INotificationData
	{
	}

	public partial struct PopulationLossStarvationNotificationData : INotificationData
	{
	}

	public partial struct PopulationStolenNotificationData : INotificationData
	{
	}

	public partial struct PreparingNuclearStrikeNotificationData : INotificationData
	{
	}

	public partial struct RansackSuccessfulByYouNotificationData : INotificationData
	{
	}

	public partial struct RansackSuccessfulOnYouNotificationData : INotificationData
	{
	}

	public partial struct RansackedNotificationData : INotificationData
	{
	}

	public partial struct ReligionChangedNotificationData : INotificationData
	{
	}

	public partial struct ReligiousConversionEndedNotificationData : INotificationData
	{
	}

	public partial struct ReligiousConversionStartedNotificationData : INotificationData
	{
	}

	public partial struct RentLastTurnNotificationData : INotificationData
	{
	}

	public partial struct RevolutionFinishedNotificationData : INotificationData
	{
	}

	public partial struct RevolutionHappeningNotificationData : INotificationData
	{
	}

	public partial struct RevolutionIsComingNotificationData : INotificationData
	{
	}

	public partial struct StateShareTutorialNotificationData : INotificationData
	{
	}

	public partial struct StatusCategoryCanceledNotificationData : INotificationData
	{
	}

	public partial struct TechnologyCompletedNotificationData : INotificationData
	{
	}

	public partial struct TenetChosenNotificationData : INotificationData
	{
	}

	public partial struct TradeNotificationData : INotificationData
	{
	}

	public partial struct TradeRansackGainedNotificationData : INotificationData
	{
	}

	public partial struct TradeRoadDestroyedDestinationNotificationData : INotificationData
	{
	}

	public partial struct TradeRoadDestroyedOriginNotificationData : INotificationData
	{
	}

	public partial struct TradeRoadFreezedDestinationNotificationData : INotificationData
	{
	}

	public partial struct TradeRoadFreezedOriginNotificationData : INotificationData
	{
	}

	public partial struct VassalageBrokenBetweenThirdPartiesNotificationData : INotificationData
	{
	}

	public partial struct WarDeclaredBetweenThirdPartiesNotificationData : INotificationData
	{
	}

	public partial struct WarDeclaredNotificationData : INotificationData
	{
	}

	public partial struct WarEndedBetweenThirdPartiesNotificationData : INotificationData
	{
	}

	public partial struct WarEndedBySubmissionNotificationData : INotificationData
	{
	}

	public partial struct WarEndedBySurrenderNotificationData : INotificationData
	{
	}

	public partial struct WarEndedByWhitePeaceNotificationData : INotificationData
	{
	}

	public partial struct YouCanForceASurrenderNotificationData : INotificationData
	{
	}

	public partial struct YourEmpireHasBeenEliminatedNotificationData : INotificationData
	{
	}

	public partial struct YourMoraleLowNotificationData : INotificationData
	{
	}
}
