using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.StateShare;
using Cyrotor.UI;
using System.Collections.Generic;
using System.Linq;

namespace Cyrotor.Mercury.UI
{
	public partial class NotificationsController : INotificationsController
	{
		/// <summary>
		/// Localization key shared by every trade-related entry in AllConfigs: the general trade
		/// entry and the four trade-road destroyed or frozen entries. Editing it changes the
		/// description text for all five at once. The leading percent sign follows the same key
		/// convention as the inline title and description literals in the table, so a replacement
		/// value should keep that prefix to be resolved the same way.
		/// </summary>
		private static readonly string tradeForwardNotificationDataDescription = "%TradeForwardNotificationDescription";

		/// <summary>
		/// Name of the UI mapper that holds the first-discovery variant of the landmark
		/// notification. It is built once as a static StaticString, so every lookup reuses the same
		/// instance instead of creating one per notification. The text must match the mapper's
		/// registered name exactly, since it is compared as a key.
		/// </summary>
		private static readonly StaticString landmarkDiscoveredFirstUiMapperName = new StaticString("LandmarkDiscoveredFirstNotificationData");

		/// <summary>
		/// Mapper name for the era-star variant tied to the prehistoric era. Like the other mapper
		/// names here, it is a StaticString created once at type initialization. The string has to
		/// match the registered mapper name character for character.
		/// </summary>
		private static readonly StaticString eraStarUnlockedPrehistoricUiMapperName = new StaticString("EraStarUnlockedPrehistoricNotificationData");

		/// <summary>
		/// Mapper name used for the battle-retreat presentation. It is kept separate from the won
		/// and lost battle entries in AllConfigs, which have no mapper name of their own and build
		/// their text through the shared battle title and description helpers.
		/// </summary>
		private static readonly StaticString battleRetreatNotificationData = new StaticString("BattleRetreatNotificationData");

		/// <summary>
		/// Fallback mapper name for a first completed national project. It stands in for a project
		/// family that has no entry in notificationUIMapperNameByNationalProject below, so a family
		/// missing from that dictionary still resolves to some mapper.
		/// </summary>
		private static readonly StaticString nationalProjectDefaultNotificationData = new StaticString("FirstDefaultNationalProjectNotificationData");

		/// <summary>
		/// Family key for the space race. It holds the same text as one of the keys in
		/// notificationUIMapperNameByNationalProject. StaticString keys built from equal text are
		/// expected to match, so code can test a project against this field and also look it up in
		/// the dictionary.
		/// </summary>
		private static readonly StaticString spaceRaceFamilyName = new StaticString("NationalProjectFamily_SpaceRace");

		/// <summary>
		/// Localization key for the description shown when a space race completion is both the
		/// first one and a victory. It is a plain string rather than a StaticString, like the other
		/// description keys in this file, because description callbacks return strings.
		/// </summary>
		private static readonly string spaceRaceFirstAndVictoryDescriptionVariant = "%FirstSpaceRaceVictoryNotificationDescription";

		/// <summary>
		/// Maps a national project family to the mapper name of its first-completion notification.
		/// A family not listed here has no dedicated style, which is why the default name above
		/// exists. Keys must be unique, because the collection initializer calls Add, and a
		/// duplicate key would throw while the type is being initialized, making the whole
		/// controller unusable. Each key is a fresh StaticString built from text, so lookups depend
		/// on StaticString equality by content, not on instance identity.
		/// </summary>
		private static readonly Dictionary<StaticString, StaticString> notificationUIMapperNameByNationalProject = new Dictionary<StaticString, StaticString>
		{
			{ new StaticString("NationalProjectFamily_NuclearTest"), new StaticString("FirstNuclearTestNotificationData") },
			{ new StaticString("NationalProjectFamily_SatelliteLaunch"), new StaticString("FirstSatelliteLaunchNotificationData") },
			{ new StaticString("NationalProjectFamily_SpaceRace"), new StaticString("FirstSpaceRaceNotificationData") }
		};

		public static readonly NotificationDataConfig[] AllConfigs = new NotificationDataConfig[114]
		{
			// 0
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArmyLostAtSeaNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				Focus = (Notification<ArmyLostAtSeaNotificationData> x, NotificationContext y) => Focus_Site_City(x.Data, x.GameEntityGUID, y)
			}),
			// 1
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArmyLostAtSeaDestroyedNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				Focus = (Notification<ArmyLostAtSeaDestroyedNotificationData> x, NotificationContext y) => Focus_Site_City(x.Data, x.GameEntityGUID, y)
			}),
			// 2
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArmyRetreatDestroyedNotificationData>
			{
				CanAutoFocus = true,
				Focus = (Notification<ArmyRetreatDestroyedNotificationData> x, NotificationContext y) => Focus_Site_City(x.Data, x.GameEntityGUID, y)
			}),
			// 3
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArmyTrespassingDestroyedNotificationData>
			{
				CanAutoFocus = true,
				Focus = (Notification<ArmyTrespassingDestroyedNotificationData> x, NotificationContext y) => Focus_Site_City(x.Data, x.GameEntityGUID, y)
			}),
			// 4
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArtificialWonderUnlockedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_WorldObjectives_Unlocked_Notification,
				Focus = (Notification<ArtificialWonderUnlockedNotificationData> x, NotificationContext y) => Focus_ArtificialWonder_Unlocked(x.Data, y)
			}),
			// 5
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArtificialWonderCompletedByYouNotificationData>
			{
				GetIntrusiveWindow = () => Alert_YouHaveCompletedWorldObjective,
				GetTitle = (Notification<ArtificialWonderCompletedByYouNotificationData> x, NotificationContext y) => Title_YouHaveCompletedObjective(x.Data, y),
				GetArtwork = (Notification<ArtificialWonderCompletedByYouNotificationData> x, NotificationContext y) => Artwork_YouHaveCompletedObjective(x.Data, y),
				GetNarratorData = (Notification<ArtificialWonderCompletedByYouNotificationData> x, NotificationContext y) => NarratorData_WonderByYouCompleted,
				Focus = (Notification<ArtificialWonderCompletedByYouNotificationData> x, NotificationContext y) => Focus_Wonder_Completed_ByYou(x.Data, y)
			}),
			// 6
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DroppableChestUnlockedNotificationData>
			{
				IsToast = true,
				NotificationDataWrapperType = typeof(NotificationDataWrapper_Toast)
			}),
			// 7
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ForcedToSurrenderNotificationData>
			{
				GetIntrusiveWindow = () => Alert_ForcedToSurrender,
				GetTitle = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => Title_ForcedToSurrender(x.Data, y),
				GetDescription = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => Description_ForcedToSurrender(x.Data, y),
				Focus = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => Focus_ForcedToSurrender(x.Data, y)
			}),
			// 8
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArtificialWonderDestroyedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_Artificial_Wonder_Destroyed,
				GetTitle = (Notification<ArtificialWonderDestroyedNotificationData> x, NotificationContext y) => Title_Artificial_Wonder_Destroyed(x.Data, y),
				GetDescription = (Notification<ArtificialWonderDestroyedNotificationData> x, NotificationContext y) => Description_Artificial_Wonder_Destroyed(x.Data, y),
				Focus = (Notification<ArtificialWonderDestroyedNotificationData> x, NotificationContext y) => Focus_ArtificialWonder_Unlocked(x.Data, y)
			}),
			// 9
			NotificationDataConfig.Create(new NotificationDataConfigImpl<HolySiteDestroyedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_Holy_Site_Destroyed,
				GetTitle = (Notification<HolySiteDestroyedNotificationData> x, NotificationContext y) => Title_Holy_Site_Destroyed(x.Data, y),
				GetDescription = (Notification<HolySiteDestroyedNotificationData> x, NotificationContext y) => Description_Holy_Site_Destroyed(x.Data, y),
				Focus = (Notification<HolySiteDestroyedNotificationData> x, NotificationContext y) => Focus_Holysite_Destroyed(x.Data, y)
			}),
			// 10
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ReligionChangedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_ReligionChange,
				GetDescription = (Notification<ReligionChangedNotificationData> x, NotificationContext y) => Description_ReligionChange(x.Data, y),
				Focus = (Notification<ReligionChangedNotificationData> x, NotificationContext y) => Focus_ReligionChanged(x.Data, y)
			}),
			// 11
			NotificationDataConfig.Create(new NotificationDataConfigImpl<BattleWonNotificationData>
			{
				IsStackable = false,
				ShouldIgnore = (Notification<BattleWonNotificationData> notification) => ShouldIgnore_Battle(notification),
				GetTitle = (Notification<BattleWonNotificationData> x, NotificationContext y) => Title_Battle(x.Data, y),
				GetDescription = (Notification<BattleWonNotificationData> x, NotificationContext y) => Description_Battle(x.Data, y),
				Focus = (Notification<BattleWonNotificationData> x, NotificationContext y) => Focus_Battle(x.Data, y)
			}),
			// 12
			NotificationDataConfig.Create(new NotificationDataConfigImpl<BattleLostNotificationData>
			{
				IsStackable = false,
				GetTitle = (Notification<BattleLostNotificationData> x, NotificationContext y) => Title_Battle(x.Data, y),
				ShouldIgnore = (Notification<BattleLostNotificationData> notification) => ShouldIgnore_Battle(notification),
				GetDescription = (Notification<BattleLostNotificationData> x, NotificationContext y) => Description_Battle(x.Data, y),
				Focus = (Notification<BattleLostNotificationData> x, NotificationContext y) => Focus_Battle(x.Data, y)
			}),
			// 13
			NotificationDataConfig.Create(new NotificationDataConfigImpl<BombardmentSufferedNotificationData>
			{
				GetTitle = (Notification<BombardmentSufferedNotificationData> x, NotificationContext y) => Title_Bombardement(x.Data, y),
				GetDescription = (Notification<BombardmentSufferedNotificationData> x, NotificationContext y) => Description_Bombardement(x.Data, y),
				IsStackable = false,
				Focus = (Notification<BombardmentSufferedNotificationData> x, NotificationContext y) => Focus_Bombardment(x.Data, y)
			}),
			// 14
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarDeclaredNotificationData>
			{
				GetTitle = (Notification<WarDeclaredNotificationData> x, NotificationContext y) => "%WarDeclaredNotificationTitle",
				GetDescription = (Notification<WarDeclaredNotificationData> x, NotificationContext y) => Description_WarDeclared(x.Data, y),
				GetIntrusiveWindow = () => Alert_WarDeclared,
				Focus = (Notification<WarDeclaredNotificationData> x, NotificationContext y) => Focus_WarDeclared(x.Data, y)
			}),
			// 15
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CanceledNuclearStrikeNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				GetTitle = (Notification<CanceledNuclearStrikeNotificationData> x, NotificationContext y) => Title_CanceledNuclearStrike(),
				GetDescription = (Notification<CanceledNuclearStrikeNotificationData> x, NotificationContext y) => Description_CanceledNuclearStrike(),
				Focus = (Notification<CanceledNuclearStrikeNotificationData> x, NotificationContext y) => Focus_NuclearLaunchComplex()
			}),
			// 16
			NotificationDataConfig.Create(new NotificationDataConfigImpl<BankrupcyStartedNotificationData>()),
			// 17
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityCrisisNotificationData>
			{
				GetTitle = (Notification<CityCrisisNotificationData> x, NotificationContext y) => Title_CityCrisis(x.Data, y),
				GetDescription = (Notification<CityCrisisNotificationData> x, NotificationContext y) => Description_CityCrisis(x.Data, y),
				IsStackable = true,
				CanAutoFocus = true,
				Focus = (Notification<CityCrisisNotificationData> x, NotificationContext y) => Focus_CityCrisis(x.Data, y)
			}),
			// 18
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityFreedByThirdPartyNotificationData>
			{
				IsStackable = true,
				GetTitle = (Notification<CityFreedByThirdPartyNotificationData> x, NotificationContext y) => Title_CityFreedByThirdParty(x.Data, y),
				GetDescription = (Notification<CityFreedByThirdPartyNotificationData> x, NotificationContext y) => Description_CityFreedByThirdParty(x.Data, y),
				Focus = (Notification<CityFreedByThirdPartyNotificationData> x, NotificationContext y) => Focus_CityFreedByThirdParty(x.Data, y)
			}),
			// 19
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityOwnerChangedNotificationData>
			{
				GetTitle = (Notification<CityOwnerChangedNotificationData> x, NotificationContext y) => Title_CityOwnerChanged(x.Data, y),
				CanAutoFocus = true,
				Focus = (Notification<CityOwnerChangedNotificationData> x, NotificationContext y) => Focus_CityOwnerChanged(x.Data, y)
			}),
			// 20
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityStagnationNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<CityStagnationNotificationData> x, NotificationContext y) => ContextTitle_CityStagnationStarvation(x.GameEntityGUID, y),
				CanAutoFocus = true,
				Focus = (Notification<CityStagnationNotificationData> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 21
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityStarvationNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<CityStarvationNotificationData> x, NotificationContext y) => ContextTitle_CityStagnationStarvation(x.GameEntityGUID, y),
				GetDescription = (Notification<CityStarvationNotificationData> x, NotificationContext y) => Description_CityStarvation(x.GameEntityGUID, y),
				CanAutoFocus = true,
				Focus = (Notification<CityStarvationNotificationData> x, NotificationContext y) => Focus_Notification(x, y),
				GetNarratorData = (Notification<CityStarvationNotificationData> x, NotificationContext y) => NarratorData_CityStarvation
			}),
			// 22
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityThreatOfStarvationNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<CityThreatOfStarvationNotificationData> x, NotificationContext y) => ContextTitle_CityStagnationStarvation(x.GameEntityGUID, y),
				CanAutoFocus = true,
				Focus = (Notification<CityThreatOfStarvationNotificationData> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 23
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CivicsForcedNotificationData>
			{
				Focus = (Notification<CivicsForcedNotificationData> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 24
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CivicsPointGainNotificationData>
			{
				GetDescription = (Notification<CivicsPointGainNotificationData> x, NotificationContext y) => Description_CivicPointGained(x.Data, y),
				Focus = (Notification<CivicsPointGainNotificationData> x, NotificationContext y) => Focus_CivicPointGained(x.Data, y)
			}),
			// 25
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CompetitiveDeedLockedNotificationData>
			{
				GetDescription = (Notification<CompetitiveDeedLockedNotificationData> x, NotificationContext y) => "%CompetitiveDeedLockedNotificationDescription",
				GetNarratorData = (Notification<CompetitiveDeedLockedNotificationData> x, NotificationContext y) => NarratorData_Deeds,
				Focus = (Notification<CompetitiveDeedLockedNotificationData> x, NotificationContext y) => Focus_DeedLocked(x.Data, y)
			}),
			// 26
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CulturalConversionEndedNotificationData>
			{
				GetDescription = (Notification<CulturalConversionEndedNotificationData> x, NotificationContext y) => Description_CulturalConversionEnd(x.Data, y),
				IsStackable = true,
				Focus = (Notification<CulturalConversionEndedNotificationData> x, NotificationContext y) => Focus_CulturalConversionEnd(x.Data, y)
			}),
			// 27
			NotificationDataConfig.Create(new NotificationDataConfigImpl<YouCanForceASurrenderNotificationData>
			{
				GetIntrusiveWindow = () => Alert_AbleToForceEnemySurrender,
				GetTitle = (Notification<YouCanForceASurrenderNotificationData> x, NotificationContext y) => Title_AbleToForceEnemySurrender(x.Data, y),
				GetDescription = (Notification<YouCanForceASurrenderNotificationData> x, NotificationContext y) => Description_AbleToForceEnemySurrender(x.Data, y),
				Focus = (Notification<YouCanForceASurrenderNotificationData> x, NotificationContext y) => Focus_AbleToForceEnemySurrender(x.Data, y)
			}),
			// 28
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CompetitiveDeedWonByYouNotificationData>
			{
				GetIntrusiveWindow = () => Alert_YouHaveWonDeed,
				GetNarratorData = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => NarratorData_YouHaveWonDeed,
				GetTitle = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => Title_DeedWon(x.Data, y),
				GetDescription = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => Description_DeedWon(x.Data, y),
				GetArtwork = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => Artwork_DeedWon(x.Data, y),
				CanFocus = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => CanFocus_DeedWon(x.Data, y),
				Focus = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => Focus_DeedWon(x.Data, y)
			}),
			// 29
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CultureConversionStartedNotificationData>
			{
				GetDescription = (Notification<CultureConversionStartedNotificationData> x, NotificationContext y) => Description_CultureConversion(x.Data, y),
				CanAutoFocus = true,
				Focus = (Notification<CultureConversionStartedNotificationData> x, NotificationContext y) => Focus_CultureConversion(x.Data, y)
			}),
			// 30
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CulturalOsmosisEventTriggeredNotificationData>
			{
				CanAutoFocus = true,
				Focus = (Notification<CulturalOsmosisEventTriggeredNotificationData> x, NotificationContext y) => Focus_CulturalOsmosis()
			}),
			// 31
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CuriosityCollectedNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<CuriosityCollectedNotificationData> x, NotificationContext y) => Description_Curiosity(x.Data, y),
				CanAutoFocus = true,
				Focus = (Notification<CuriosityCollectedNotificationData> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 32
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DiplomaticAgreementRefusedNotificationData>
			{
				ShouldIgnore = (Notification<DiplomaticAgreementRefusedNotificationData> notification) => ShouldIgnore_Diplomacy_Notification(notification),
				GetTitle = (Notification<DiplomaticAgreementRefusedNotificationData> x, NotificationContext y) => Title_DipplomaticAgreementRefused(x.Data, y),
				GetDescription = (Notification<DiplomaticAgreementRefusedNotificationData> x, NotificationContext y) => Description_DipplomaticAgreementRefused(x.Data, y),
				Focus = (Notification<DiplomaticAgreementRefusedNotificationData> x, NotificationContext y) => Focus_PlayerDiploRelationScore(x.Data, y)
			}),
			// 33
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DiplomaticAgreementSignedNotificationData>
			{
				ShouldIgnore = (Notification<DiplomaticAgreementSignedNotificationData> notification) => ShouldIgnore_Diplomacy_Notification(notification),
				GetTitle = (Notification<DiplomaticAgreementSignedNotificationData> x, NotificationContext y) => Title_DipplomaticAgreementSigned(x.Data, y),
				GetDescription = (Notification<DiplomaticAgreementSignedNotificationData> x, NotificationContext y) => Description_DipplomaticAgreementSigned(x.Data, y),
				Focus = (Notification<DiplomaticAgreementSignedNotificationData> x, NotificationContext y) => Focus_PlayerDiploRelationScore(x.Data, y)
			}),
			// 34
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DiplomaticFirstMeetNotificationData>
			{
				GetDescription = (Notification<DiplomaticFirstMeetNotificationData> x, NotificationContext y) => Description_FirstMeet(x.Data, y),
				Focus = (Notification<DiplomaticFirstMeetNotificationData> x, NotificationContext y) => Focus_Diplomacy(),
			}),
			// 35
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EmpireHasBeenEliminatedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_YourEmpireHasBeenEliminated,
				GetTitle = (Notification<EmpireHasBeenEliminatedNotificationData> x, NotificationContext y) => "%EmpireHasBeenEliminatedNotificationTitle",
				GetDescription = (Notification<EmpireHasBeenEliminatedNotificationData> x, NotificationContext y) => Description_EmpireIsIllForcedToSurrender(x.Data, y),
			}),
			// 36
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EndGameNotificationData>
			{
				GetIntrusiveWindow = () => Alert_EndGame,
				GetArtwork = (Notification<EndGameNotificationData> x, NotificationContext y) => Artwork_EndGameByScoreAndVictory,
				GetLongDescription = (Notification<EndGameNotificationData> x, NotificationContext y) => LongDescription_EndGameByScore(x.Data, y),
			}),
			// 37
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FinalEraNotificationData>
			{
				GetIntrusiveWindow = () => Alert_FinalEra,
				GetDescription = (Notification<FinalEraNotificationData> x, NotificationContext y) => Description_FinalEra(x.Data, y),
			}),
			// 38
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EndGameApproachingNotificationData>
			{
				GetIntrusiveWindow = () => Alert_EndGameApproaching,
				GetArtwork = (Notification<EndGameApproachingNotificationData> x, NotificationContext y) => Artwork_EndGameApproachingByScoreAndVictory,
				GetLongDescription = (Notification<EndGameApproachingNotificationData> x, NotificationContext y) => LongDescription_EndGameApproachingByScore(x.Data, y),
			}),
			// 39
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EraStarUnlockedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_EraStarUnlocked,
				GetContextTitle = (Notification<EraStarUnlockedNotificationData> x, NotificationContext y) => ContextTitle_EraStarUnlocked(x.Data, y),
				GetTitle = (Notification<EraStarUnlockedNotificationData> x, NotificationContext y) => Title_EraStarUnlocked(x.Data, y),
				GetDescription = (Notification<EraStarUnlockedNotificationData> x, NotificationContext y) => Description_EraStarUnlocked(x.Data, y),
				Focus = (Notification<EraStarUnlockedNotificationData> x, NotificationContext y) => Focus_EraStarUnlocked(x.Data, y)
			}),
			// 40
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FactionEvolutionNotification>
			{
				GetIntrusiveWindow = () => Alert_FactionEvolution,
				GetDescription = (Notification<FactionEvolutionNotification> x, NotificationContext y) => Description_FactionEvolution(x.Data, y),
				Focus = (Notification<FactionEvolutionNotification> x, NotificationContext y) => Focus_FactionEvolution(x.Data, y)
			}),
			// 41
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FiredNuclearStrikeNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				GetTitle = (Notification<FiredNuclearStrikeNotificationData> x, NotificationContext y) => Title_FiredNuclearStrike(x.Data, y),
				GetDescription = (Notification<FiredNuclearStrikeNotificationData> x, NotificationContext y) => Description_FiredNuclearStrike(x.Data, y),
				Focus = (Notification<FiredNuclearStrikeNotificationData> x, NotificationContext y) => Focus_NuclearLaunchComplex()
			}),
			// 42
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FirstArmyRespawnedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_Respawn,
				Focus = (Notification<FirstArmyRespawnedNotificationData> x, NotificationContext y) => Focus_FirstArmyRespawned(x.Data, y),
			}),
			// 43
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FirstNationalProjectFinishedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_FirstNationalProject,
				GetArtwork = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => Artwork_FirstNationalProjectFamily(x.Data, y),
				GetTitle = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => Title_FirstNationalProject(x.Data, y),
				GetDescription = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => Description_FirstNationalProject(x.Data, y),
				GetLongDescription = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => LongDescription_FirstNationalProject(x.Data, y),
				GetPicto = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => Picto_FirstNationalProject(x.Data, y),
				CanAutoFocus = true,
				Focus = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => Focus_FirstNationalProject(x.Data, y)
			}),
			// 44
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FirstNuclearStrikeNotificationData>
			{
				GetIntrusiveWindow = () => Alert_FirstNuclearStrike,
				GetNarratorData = (Notification<FirstNuclearStrikeNotificationData> x, NotificationContext y) => NarratorData_NuclearStrike,
				CanAutoFocus = true,
				Focus = (Notification<FirstNuclearStrikeNotificationData> x, NotificationContext y) => Focus_NuclearLaunchComplex()
			}),
			// 45
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ForcedToSurrenderNotificationData>
			{
				GetIntrusiveWindow = () => Alert_ForcedToSurrender,
				GetTitle = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => Title_ForcedToSurrender(x.Data, y),
				GetDescription = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => Description_ForcedToSurrender(x.Data, y),
				Focus = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => Focus_ForcedToSurrender(x.Data, y)
			}),
			// 46
			NotificationDataConfig.Create(new NotificationDataConfigImpl<GrievanceAvailableNotificationData>
			{
				Focus = (Notification<GrievanceAvailableNotificationData> x, NotificationContext y) => Focus_GrievanceAvailable(x.Data, y)
			}),
			// 47
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NationalProjectFinishedNotificationData>
			{
				GetTitle = (Notification<NationalProjectFinishedNotificationData> x, NotificationContext y) => Title_NationalProject(x.Data, y),
				GetDescription = (Notification<NationalProjectFinishedNotificationData> x, NotificationContext y) => Description_NationalProject(x.Data, y),
				Focus = (Notification<NationalProjectFinishedNotificationData> x, NotificationContext y) => Focus_NationalProject(x.Data, y)
			}),
			// 48
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NationalProjectOwnedFinishedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_NationalProjectOwnedFinished,
				GetTitle = (Notification<NationalProjectOwnedFinishedNotificationData> x, NotificationContext y) => Title_NationalProjectOwnedFinished(x.Data, y),
				GetDescription = (Notification<NationalProjectOwnedFinishedNotificationData> x, NotificationContext y) => Description_NationalProjectOwnedFinished(x.Data, y),
				Focus = (Notification<NationalProjectOwnedFinishedNotificationData> x, NotificationContext y) => Focus_NationalProjectOwnedFinished(x.Data, y)
			}),
			// 49
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NoRemainingCityOrArmyNotificationData>
			{
				IsStackable = true,
				GetTitle = (Notification<NoRemainingCityOrArmyNotificationData> x, NotificationContext y) => Title_NoRemainingCityOrArmy(x.Data, y),
				GetDescription = (Notification<NoRemainingCityOrArmyNotificationData> x, NotificationContext y) => Description_NoRemainingCityOrArmy(x.Data, y),
				Focus = (Notification<NoRemainingCityOrArmyNotificationData> x, NotificationContext y) => Focus_NoRemainingCityOrArmy(x.Data, y)
			}),
			// 50
			NotificationDataConfig.Create(new NotificationDataConfigImpl<GrievanceForgivenNotificationData>
			{
				GetTitle = (Notification<GrievanceForgivenNotificationData> x, NotificationContext y) => Title_DiplomacyAction(x.Data, y),
				GetDescription = (Notification<GrievanceForgivenNotificationData> x, NotificationContext y) => Description_GrievanceForgiven(x.Data, y),
				Focus = (Notification<GrievanceForgivenNotificationData> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 51
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NationalProject_SpaceLaunch_Failure_Data>
			{
				GetIntrusiveWindow = () => Alert_SpaceLaunch_Failure,
				GetDescription = (Notification<NationalProject_SpaceLaunch_Failure_Data> x, NotificationContext y) => Description_SpaceLaunch_Failure(x.Data, y),
				CanAutoFocus = true,
				Focus = (Notification<NationalProject_SpaceLaunch_Failure_Data> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 52
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NationalProject_SpaceLaunch_Success_Data>
			{
				GetIntrusiveWindow = () => Alert_SpaceLaunch_Success,
				GetDescription = (Notification<NationalProject_SpaceLaunch_Success_Data> x, NotificationContext y) => Description_SpaceLaunch_Success(x.Data, y),
				CanAutoFocus = true,
				Focus = (Notification<NationalProject_SpaceLaunch_Success_Data> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 53
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NaturalWonderDiscoveredNotificationData>
			{
				GetTitle = (Notification<NaturalWonderDiscoveredNotificationData> x, NotificationContext y) => Title_NaturalWonder(x.Data, y),
				GetDescription = (Notification<NaturalWonderDiscoveredNotificationData> x, NotificationContext y) => Description_NaturalWonder(x.Data, y),
				GetNarratorData = (Notification<NaturalWonderDiscoveredNotificationData> x, NotificationContext y) => NarratorData_LandmarkOrNaturalWonderDiscovered(x.Data, y),
				CanAutoFocus = true,
				Focus = (Notification<NaturalWonderDiscoveredNotificationData> x, NotificationContext y) => Focus_NaturalWonder(x.Data, y)
			}),
			// 54
			NotificationDataConfig.Create(new NotificationDataConfigImpl<LandmarkDiscoveredNotificationData>
			{
				GetTitle = (Notification<LandmarkDiscoveredNotificationData> x, NotificationContext y) => Title_LandmarkDiscovered(x.Data, y),
				GetDescription = (Notification<LandmarkDiscoveredNotificationData> x, NotificationContext y) => Description_LandmarkDiscovered(x.Data, y),
				GetArtwork = (Notification<LandmarkDiscoveredNotificationData> x, NotificationContext y) => Artwork_LandmarkDiscovered(x.Data, y),
				CanAutoFocus = true,
				IsStackable = true,
				Focus = (Notification<LandmarkDiscoveredNotificationData> x, NotificationContext y) => Focus_Landmark(x.Data, y)
			}),
			// 55
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherEmpireInvestedInYourResourceNotificationData>
			{
				GetDescription = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => Description_OtherEmpireInvestedInYourResource(x.Data, y),
				CanFocus = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => CanFocus_OtherEmpireInvestedInYourResource(x.Data, y),
				Focus = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => Focus_CorporationPanel(x.Data, y)
			}),
			// 56
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherEmpireBoughtYouAResourceDepositNotificationData>
			{
				GetDescription = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => Description_OtherEmpireBoughtYouAResourceDeposit(x.Data, y),
				CanFocus = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => CanFocus_OtherEmpireBoughtYouAResourceDeposit(x.Data, y),
				Focus = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => Focus_CorporationPanel(x.Data, y)
			}),
			// 57
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherEmpireResignedNotificationData>
			{
				GetDescription = (Notification<OtherEmpireResignedNotificationData> x, NotificationContext y) => Description_OtherEmpireResigned(x.Data, y),
				GetIntrusiveWindow = () => Alert_OtherEmpireResigned
			}),
			// 58
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherFactionEvolutionNotification>
			{
				IsStackable = true,
				GetDescription = (Notification<OtherFactionEvolutionNotification> x, NotificationContext y) => Description_OtherFactionEvolution(x.Data, y)
			}),
			// 59
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PollutionAtmosphereIncreasedFirstTimeNotificationData>
			{
				GetIntrusiveWindow = () => Alert_AtmospherePollutionIncreasedFirstTime,
				GetDescription = (Notification<PollutionAtmosphereIncreasedFirstTimeNotificationData> x, NotificationContext y) => Description_AtmospherePollutionIncreased(x.Data, y),
			}),
			// 60
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PollutionAtmosphereIncreasedNotificationData>
			{
				GetDescription = (Notification<PollutionAtmosphereIncreasedNotificationData> x, NotificationContext y) => Description_AtmospherePollutionIncreased(x.Data, y),
			}),
			// 61
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PollutionTerritoryIncreasedNotificationData>
			{
				CanFocus = (Notification<PollutionTerritoryIncreasedNotificationData> x, NotificationContext y) => CanFocus_Notification(x, y),
				Focus = (Notification<PollutionTerritoryIncreasedNotificationData> x, NotificationContext y) => Focus_State_Pollution(x.Data, y),
				GetDescription = (Notification<PollutionTerritoryIncreasedNotificationData> x, NotificationContext y) => Description_TerritoryPollutionIncreased(x.Data, y)
			}),
			// 62
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PopulationGainNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<PopulationGainNotificationData> x, NotificationContext y) => ContextTitle_Citizens(x.Data, y),
				GetDescription = (Notification<PopulationGainNotificationData> x, NotificationContext y) => Description_PopulationGain(x.Data, y),
				CanAutoFocus = true,
				Focus = (Notification<PopulationGainNotificationData> x, NotificationContext y) => Focus_PopulationGain(x.Data, y)
			}),
			// 63
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PopulationLossMigrationNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<PopulationLossMigrationNotificationData> x, NotificationContext y) => ContextTitle_Migration(x.GameEntityGUID, y),
				GetDescription = (Notification<PopulationLossMigrationNotificationData> x, NotificationContext y) => Description_PopulationLossMigration(x.Data, y),
				CanAutoFocus = true,
				Focus = (Notification<PopulationLossMigrationNotificationData> x, NotificationContext y) => Focus_City(x.Data.CityGUID, y)
			}),
			// 64
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PopulationLossStarvationNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<PopulationLossStarvationNotificationData> x, NotificationContext y) => ContextTitle_Starvation(x.GameEntityGUID, y),
				GetDescription = (Notification<PopulationLossStarvationNotificationData> x, NotificationContext y) => Description_PopulationLossStarvation(x.Data, y),
				CanAutoFocus = true,
				Focus = (Notification<PopulationLossStarvationNotificationData> x, NotificationContext y) => Focus_City(x.Data.CityGUID, y)
			}),
			// 65
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PopulationStolenNotificationData>
			{
				IsStackable = true,
				GetTitle = (Notification<PopulationStolenNotificationData> x, NotificationContext y) => Title_CitizenStolen(x.Data, y),
				GetDescription = (Notification<PopulationStolenNotificationData> x, NotificationContext y) => Description_CitizenStolen(x.Data, y),
				Focus = (Notification<PopulationStolenNotificationData> x, NotificationContext y) => Focus_CentralTile(x.Data.TerritoryGUID.ToArray(), y)
			}),
			// 66
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PreparingNuclearStrikeNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				GetTitle = (Notification<PreparingNuclearStrikeNotificationData> x, NotificationContext y) => Title_PreparingNuclearStrike(),
				GetDescription = (Notification<PreparingNuclearStrikeNotificationData> x, NotificationContext y) => Description_PreparingNuclearStrike(),
				Focus = (Notification<PreparingNuclearStrikeNotificationData> x, NotificationContext y) => Focus_NuclearLaunchComplex()
			}),
			// 67
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RansackedNotificationData>
			{
				CanAutoFocus = true,
				Focus = (Notification<RansackedNotificationData> x, NotificationContext y) => Focus_PointOfInterest(x.Data, y)
			}),
			// 68
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RansackSuccessfulByYouNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				Focus = (Notification<RansackSuccessfulByYouNotificationData> x, NotificationContext y) => Focus_PointOfInterest(x.Data, y),
				GetNarratorData = (Notification<RansackSuccessfulByYouNotificationData> x, NotificationContext y) => NarratorData_RansackSuccesful
			}),
			// 69
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RansackSuccessfulOnYouNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				Focus = (Notification<RansackSuccessfulOnYouNotificationData> x, NotificationContext y) => Focus_PointOfInterest(x.Data, y)
			}),
			// 70
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ReligiousConversionStartedNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<ReligiousConversionStartedNotificationData> x, NotificationContext y) => Description_ReligionConversion(x.Data, y),
				Focus = (Notification<ReligiousConversionStartedNotificationData> x, NotificationContext y) => Focus_ReligionConversion(x.Data, y)
			}),
			// 71
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ReligiousConversionEndedNotificationData>
			{
				GetTitle = (Notification<ReligiousConversionEndedNotificationData> x, NotificationContext y) => "%ReligionConversionEndedNotificationTitle",
				GetDescription = (Notification<ReligiousConversionEndedNotificationData> x, NotificationContext y) => "%ReligionConversionEndedNotificationDescription",
				IsStackable = true,
				Focus = (Notification<ReligiousConversionEndedNotificationData> x, NotificationContext y) => Focus_City(x.GameEntityGUID, y)
			}),
			// 72
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RentLastTurnNotificationData>
			{
				Focus = (Notification<RentLastTurnNotificationData> x, NotificationContext y) => Focus_RentNextTurn(x.Data, y),
			}),
			// 73
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RevolutionFinishedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_RevolutionFinished,
				Focus = (Notification<RevolutionFinishedNotificationData> x, NotificationContext y) => Focus_RevolutionFinished(x.Data, y),
			}),
			// 74
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RevolutionHappeningNotificationData>
			{
				GetIntrusiveWindow = () => Alert_RevolutionHappening,
				GetNarratorData = (Notification<RevolutionHappeningNotificationData> x, NotificationContext y) => NarratorData_RevolutionHappening,
				Focus = (Notification<RevolutionHappeningNotificationData> x, NotificationContext y) => Focus_RevolutionHappening(x.Data, y)
			}),
			// 75
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RevolutionIsComingNotificationData>
			{
				Focus = (Notification<RevolutionIsComingNotificationData> x, NotificationContext y) => Focus_RevolutionIsComing(x.Data, y),
			}),
			// 76
			NotificationDataConfig.Create(new NotificationDataConfigImpl<StatusCategoryCanceledNotificationData>
			{
				NotificationDataWrapperType = typeof(NotificationDataWrapper_StatusCategoryCanceled),
			}),
			// 77
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TechnologyCompletedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_TechnologyCompleted,
				GetNarratorData = (Notification<TechnologyCompletedNotificationData> x, NotificationContext y) => NarratorData_TechnologyCompleted,
				GetTitle = (Notification<TechnologyCompletedNotificationData> x, NotificationContext y) => "%TechnologyCompletedNotificationTitle",
				GetLongDescription = (Notification<TechnologyCompletedNotificationData> x, NotificationContext y) => LongDescription_TechnologyCompleted(x.Data, y),
				GetArtwork = (Notification<TechnologyCompletedNotificationData> x, NotificationContext y) => Artwork_TechnologyCompleted(x.Data, y),
				Focus = (Notification<TechnologyCompletedNotificationData> x, NotificationContext y) => Focus_TechCompleted(x.Data),
			}),
			// 78
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TenetChosenNotificationData>
			{
				GetIntrusiveWindow = () => Alert_TenetChosen,
				GetTitle = (Notification<TenetChosenNotificationData> x, NotificationContext y) => Title_TechnologyCompleted(x.Data, y),
				GetDescription = (Notification<TenetChosenNotificationData> x, NotificationContext y) => Description_TechnologyCompleted(x.Data, y),
				Focus = (Notification<TenetChosenNotificationData> x, NotificationContext y) => Focus_TenetChosen(x.Data, y)
			}),
			// 79
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<TradeNotificationData> x, NotificationContext y) => tradeForwardNotificationDataDescription,
				CanAutoFocus = true,
				Focus = (Notification<TradeNotificationData> x, NotificationContext y) => Focus_Notification(x, y),
			}),
			// 80
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeRoadDestroyedOriginNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<TradeRoadDestroyedOriginNotificationData> x, NotificationContext y) => tradeForwardNotificationDataDescription,
				Focus = (Notification<TradeRoadDestroyedOriginNotificationData> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 81
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeRoadDestroyedDestinationNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<TradeRoadDestroyedDestinationNotificationData> x, NotificationContext y) => tradeForwardNotificationDataDescription,
				Focus = (Notification<TradeRoadDestroyedDestinationNotificationData> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 82
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeRoadFreezedOriginNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<TradeRoadFreezedOriginNotificationData> x, NotificationContext y) => tradeForwardNotificationDataDescription,
				Focus = (Notification<TradeRoadFreezedOriginNotificationData> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 83
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeRoadFreezedDestinationNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<TradeRoadFreezedDestinationNotificationData> x, NotificationContext y) => tradeForwardNotificationDataDescription,
				Focus = (Notification<TradeRoadFreezedDestinationNotificationData> x, NotificationContext y) => Focus_Notification(x, y)
			}),
			// 84
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeRansackGainedNotificationData>
			{
				IsStackable = true,
				GetStackableDescription = (Notification[] x, int y) => Description_StackableRansack(x),
				CanAutoFocus = true,
				Focus = (Notification<TradeRansackGainedNotificationData> x, NotificationContext y) => Focus_PointOfInterest(x.Data, y)
			}),
			// 85
			NotificationDataConfig.Create(new NotificationDataConfigImpl<YourEmpireHasBeenEliminatedNotificationData>
			{
				GetIntrusiveWindow = () => Alert_YourEmpireHasBeenEliminated,
				GetDescription = (Notification<YourEmpireHasBeenEliminatedNotificationData> x, NotificationContext y) => Description_YourEmpireIsIllForcedToSurrender(x.Data, y),
			}),
			// 86
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FameChallengeResultNotificationData>
			{
				GetDescription = (Notification<FameChallengeResultNotificationData> x, NotificationContext y) => Description_FameChallengeResult(x.Data, y),
				Focus = (Notification<FameChallengeResultNotificationData> x, NotificationContext y) => Focus_DeedWon(x.Data, y),
			}),
			// 87
			NotificationDataConfig.Create(new NotificationDataConfigImpl<MoodMessageNotificationData>
			{
				GetDescription = (Notification<MoodMessageNotificationData> x, NotificationContext y) => Description_MoodMessage(x.Data, y),
				Focus = (Notification<MoodMessageNotificationData> x, NotificationContext y) => Focus_MoodMessage(x.Data, y),
				IsStackable = true,
			}),
			// 88
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EventCompleteNotificationData>
			{
				IsToast = true,
				NotificationDataWrapperType = typeof(NotificationDataWrapper_Toast),
				GetDescription = (Notification<EventCompleteNotificationData> x, NotificationContext y) => x.Data.PostMessage
			}),
			// 89
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EventPublishNotificationData>
			{
				IsToast = true,
				NotificationDataWrapperType = typeof(NotificationDataWrapper_Toast),
				GetDescription = (Notification<EventPublishNotificationData> x, NotificationContext y) => x.Data.PostMessage
			}),
			// 90
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DemandsReceivedNotificationData>
			{
				GetDescription = (Notification<DemandsReceivedNotificationData> x, NotificationContext y) => Description_DemandsReceived(x.Data, y),
				Focus = ((Notification<DemandsReceivedNotificationData> x, NotificationContext y) => Focus_DemandsReceived(x.Data, y)),
			}),
			// 91
			NotificationDataConfig.Create(new NotificationDataConfigImpl<VassalageBrokenBetweenThirdPartiesNotificationData>
			{
				GetDescription = (Notification<VassalageBrokenBetweenThirdPartiesNotificationData> x, NotificationContext y) => Description_VassalageBrokenBetweenThirdParties(x.Data, y),
			}),
			// 92
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarEndedByWhitePeaceNotificationData>
			{
				Focus = (Notification<WarEndedByWhitePeaceNotificationData> x, NotificationContext y) => Focus_State_Big_5(x.Data, y),
				GetIntrusiveWindow = () => Alert_WarEndedByWhitePeace,
				GetTitle = (Notification<WarEndedByWhitePeaceNotificationData> x, NotificationContext y) => Title_WarEndedByWhitePeace(x.Data, y),
				GetDescription = (Notification<WarEndedByWhitePeaceNotificationData> x, NotificationContext y) => Description_WarEndedByWhitePeace(x.Data, y),
			}),
			// 93
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarEndedBySurrenderNotificationData>
			{
				Focus = (Notification<WarEndedBySurrenderNotificationData> x, NotificationContext y) => Focus_State_Big_5(x.Data, y),
				GetIntrusiveWindow = () => Alert_WarEndedBySurrender,
				GetTitle = (Notification<WarEndedBySurrenderNotificationData> x, NotificationContext y) => Title_WarEndedBySurrender(x.Data, y),
				GetDescription = (Notification<WarEndedBySurrenderNotificationData> x, NotificationContext y) => Description_WarEndedBySurrender(x.Data, y),
			}),
			// 94
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarEndedBySubmissionNotificationData>
			{
				GetDescription = (Notification<WarEndedBySubmissionNotificationData> x, NotificationContext y) => Description_WarEndedBySubmission(x.Data, y),
			}),
			// 95
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarDeclaredBetweenThirdPartiesNotificationData>
			{
				GetDescription = (Notification<WarDeclaredBetweenThirdPartiesNotificationData> x, NotificationContext y) => Description_WarDeclaredBetweenThirdParties(x.Data, y),
			}),
			// 96
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarEndedBetweenThirdPartiesNotificationData>
			{
				GetDescription = (Notification<WarEndedBetweenThirdPartiesNotificationData> x, NotificationContext y) => Description_WarEndedBetweenThirdParties(x.Data, y),
			}),
			// 97
			NotificationDataConfig.Create(new NotificationDataConfigImpl<AllianceBrokenNotificationData>
			{
				GetTitle = (Notification<AllianceBrokenNotificationData> x, NotificationContext y) => Title_AllianceBroken(x.Data, y),
				GetDescription = (Notification<AllianceBrokenNotificationData> x, NotificationContext y) => Description_AllianceBroken(x.Data, y),
			}),
			// 98
			NotificationDataConfig.Create(new NotificationDataConfigImpl<AllianceEndedBetweenThirdPartiesNotificationData>
			{
				GetDescription = (Notification<AllianceEndedBetweenThirdPartiesNotificationData> x, NotificationContext y) => Description_AllianceEndedBetweenThirdParties(x.Data, y),
			}),
			// 99
			NotificationDataConfig.Create(new NotificationDataConfigImpl<AllianceStartedNotificationData>
			{
				GetDescription = (Notification<AllianceStartedNotificationData> x, NotificationContext y) => Description_AllianceStarted(x.Data, y),
			}),
			// 100
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OpponentBadgeUpdatedNotificationData>
			{
				GetDescription = (Notification<OpponentBadgeUpdatedNotificationData> x, NotificationContext y) => Description_OpponentBadgeUpdated(x.Data, y),
				Focus = (Notification<OpponentBadgeUpdatedNotificationData> x, NotificationContext y) => Focus_OpponentBadgeUpdated(x.Data, y)
			}),
			// 101
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DemandsAcceptedNotificationData>
			{
				GetTitle = (Notification<DemandsAcceptedNotificationData> x, NotificationContext y) => Title_DemandsAccepted(x.Data, y),
				GetDescription = (Notification<DemandsAcceptedNotificationData> x, NotificationContext y) => Description_DemandsAccepted(x.Data, y),
			}),
			// 102
			NotificationDataConfig.Create(new NotificationDataConfigImpl<MilitaryAgreementsDowngradedNotificationData>
			{
				GetTitle = (Notification<MilitaryAgreementsDowngradedNotificationData> x, NotificationContext y) => Title_MilitaryAgreementsDowngraded(x.Data, y),
				GetDescription = (Notification<MilitaryAgreementsDowngradedNotificationData> x, NotificationContext y) => Description_MilitaryAgreementsDowngraded(x.Data, y),
			}),
			// 103
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EconomicalAgreementsDowngradedNotificationData>
			{
				GetTitle = (Notification<EconomicalAgreementsDowngradedNotificationData> x, NotificationContext y) => Title_EconomicalAgreementsDowngraded(x.Data, y),
				GetDescription = (Notification<EconomicalAgreementsDowngradedNotificationData> x, NotificationContext y) => Description_EconomicalAgreementsDowngraded(x.Data, y),
			}),
			// 104
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CulturalAgreementsDowngradedNotificationData>
			{
				GetTitle = (Notification<CulturalAgreementsDowngradedNotificationData> x, NotificationContext y) => Title_CulturalAgreementsDowngraded(x.Data, y),
				GetDescription = (Notification<CulturalAgreementsDowngradedNotificationData> x, NotificationContext y) => Description_CulturalAgreementsDowngraded(x.Data, y),
			}),
			// 105
			NotificationDataConfig.Create(new NotificationDataConfigImpl<InformationAgreementsDowngradedNotificationData>
			{
				GetTitle = (Notification<InformationAgreementsDowngradedNotificationData> x, NotificationContext y) => Title_InformationAgreementsDowngraded(x.Data, y),
				GetDescription = (Notification<InformationAgreementsDowngradedNotificationData> x, NotificationContext y) => Description_InformationAgreementsDowngraded(x.Data, y),
			}),
			// 106
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DemandsWithdrawnNotificationData>
			{
				GetTitle = (Notification<DemandsWithdrawnNotificationData> x, NotificationContext y) => Title_DemandsWithdrawn(x.Data, y),
				GetDescription = (Notification<DemandsWithdrawnNotificationData> x, NotificationContext y) => Description_DemandsWithdrawn(x.Data, y),
			}),
			// 107
			NotificationDataConfig.Create(new NotificationDataConfigImpl<GrievanceRenouncedNotificationData>
			{
				GetTitle = (Notification<GrievanceRenouncedNotificationData> x, NotificationContext y) => Title_GrievanceRenounced(x.Data, y),
				GetDescription = (Notification<GrievanceRenouncedNotificationData> x, NotificationContext y) => Description_GrievanceRenounced(x.Data, y),
			}),
			// 108
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OpponentMoraleLowNotificationData>
			{
				GetDescription = (Notification<OpponentMoraleLowNotificationData> x, NotificationContext y) => Description_OpponentMoraleLow(x.Data, y),
			}),
			// 109
			NotificationDataConfig.Create(new NotificationDataConfigImpl<YourMoraleLowNotificationData>
			{
				GetDescription = (Notification<YourMoraleLowNotificationData> x, NotificationContext y) => Description_YourMoraleLow(x.Data, y),
			}),
			// 110
			NotificationDataConfig.Create(new NotificationDataConfigImpl<StateShareTutorialNotificationData>
			{
				GetIntrusiveWindow = () => Alert_StateShareTutorial,
			}),
			// 111
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherEmpireInvestedInYourResourceNotificationData>
			{
				GetDescription = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => Description_OtherEmpireInvestedInYourResource(x.Data, y),
				CanFocus = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => CanFocus_OtherEmpireInvestedInYourResource(x.Data, y),
				Focus = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => Focus_CorporationPanel(x.Data, y)
			}),
			// 112
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherEmpireBoughtYouAResourceDepositNotificationData>
			{
				GetDescription = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => Description_OtherEmpireBoughtYouAResourceDeposit(x.Data, y),
				CanFocus = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => CanFocus_OtherEmpireBoughtYouAResourceDeposit(x.Data, y),
				Focus = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => Focus_CorporationPanel(x.Data, y)
			}),
			// 113
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArmyStartsStealingTerritoryNotificationData>
			{
				GetDescription = (Notification<ArmyStartsStealingTerritoryNotificationData> x, NotificationContext y) => Description_ArmyStartsStealingTerritory(x.Data, y),
				CanFocus = (Notification<ArmyStartsStealingTerritoryNotificationData> x, NotificationContext y) => CanFocus_ArmyStartsStealingTerritory(x.Data, y),
			}),
		};
	}
}
