/*
 * Builds, once per type load, the static table of notification configurations that the controller
 * works from. Each entry binds one notification data type to display flags (stackable, auto-focus,
 * toast) and to delegates for title, description, artwork, narrator data, intrusive window, focus
 * and ignore filters. Each delegate only forwards to a static method of the controller or to one
 * of the two shared callback objects, passing the notification and its NotificationContext
 * unchanged. The string and StaticString fields hold the localization keys and mapper names those
 * methods use. They are initialized in textual order before the table, so every lambda finds them
 * already set when it is first invoked.
 */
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

		/// <summary>
		/// The callbacks of the configurations in AllConfigs, held by the pieces of this class. They
		/// keep no state, so one instance of each serves every configuration.
		/// </summary>
		private static readonly NotificationCallbacks notificationCallbacks = new NotificationCallbacks();

		/// <summary>
		/// Shared handler object that serves the national project, landmark, wonder, resource,
		/// pollution and population entries of AllConfigs, while notificationCallbacks serves most
		/// of the rest. The lambdas in the table read this static field each time they run instead
		/// of capturing its value when the array is built. Because the field is readonly and
		/// assigned during type initialization, every entry that uses it reaches this same single
		/// instance. Adding a new entry that routes to it needs only a lambda naming the handler
		/// method, with no extra wiring or registration step anywhere else in the table.
		/// </summary>
		private static readonly NotificationHandlers notificationHandlers = new NotificationHandlers();

		/// <summary>
		/// The explicit length of 114 must equal the number of initializers exactly, or the array
		/// creation does not compile, so adding or removing an entry means updating the count and
		/// renumbering the index comments. Any property an entry leaves out keeps the default of
		/// NotificationDataConfigImpl; entry 16 sets none at all. Toast entries pair IsToast with
		/// the toast wrapper type. Entries 88 and 89 return the data's PostMessage as their
		/// description without calling any helper. Entry 84 is the only one that builds its
		/// description from the whole stack, taking the notification array and an int.
		/// </summary>
		public static readonly NotificationDataConfig[] AllConfigs = new NotificationDataConfig[114]
		{
			// 0
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArmyLostAtSeaNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				Focus = (Notification<ArmyLostAtSeaNotificationData> x, NotificationContext y) => NotificationsController.FocusArmyLostAtSea(x, y)
			}),
			// 1
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArmyLostAtSeaDestroyedNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				Focus = (Notification<ArmyLostAtSeaDestroyedNotificationData> x, NotificationContext y) => NotificationsController.FocusArmyLostAtSeaDestroyed(x, y)
			}),
			// 2
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArmyRetreatDestroyedNotificationData>
			{
				CanAutoFocus = true,
				Focus = (Notification<ArmyRetreatDestroyedNotificationData> x, NotificationContext y) => NotificationsController.FocusArmyRetreatDestroyed(x, y)
			}),
			// 3
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArmyTrespassingDestroyedNotificationData>
			{
				CanAutoFocus = true,
				Focus = (Notification<ArmyTrespassingDestroyedNotificationData> x, NotificationContext y) => NotificationsController.FocusArmyTrespassingDestroyed(x, y)
			}),
			// 4
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArtificialWonderUnlockedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.GetArtificialWonderUnlockedWindow(),
				Focus = (Notification<ArtificialWonderUnlockedNotificationData> x, NotificationContext y) => NotificationsController.OpenArtificialWonders(x, y)
			}),
			// 5
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArtificialWonderCompletedByYouNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.GetArtificialWonderCompletedWindow(),
				GetTitle = (Notification<ArtificialWonderCompletedByYouNotificationData> x, NotificationContext y) => NotificationsController.GetArtificialWonderCompletedTitle(x, y),
				GetArtwork = (Notification<ArtificialWonderCompletedByYouNotificationData> x, NotificationContext y) => NotificationsController.GetArtificialWonderCompletedImage(x, y),
				GetNarratorData = (Notification<ArtificialWonderCompletedByYouNotificationData> x, NotificationContext y) => NotificationsController.GetArtificialWonderCompletedNarrator(x, y),
				Focus = (Notification<ArtificialWonderCompletedByYouNotificationData> x, NotificationContext y) => NotificationsController.FocusArtificialWonderCompleted(x, y)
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
				GetIntrusiveWindow = () => NotificationsController.GetForcedToSurrenderWindow(),
				GetTitle = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => NotificationsController.GetForcedToSurrenderTitle(x, y),
				GetDescription = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => NotificationsController.GetForcedToSurrenderDescription(x, y),
				Focus = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => NotificationsController.ShowForcedToSurrenderDiplomacy(x, y)
			}),
			// 8
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArtificialWonderDestroyedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.GetArtificialWonderDestroyedWindow(),
				GetTitle = (Notification<ArtificialWonderDestroyedNotificationData> x, NotificationContext y) => NotificationsController.GetArtificialWonderDestroyedTitle(x, y),
				GetDescription = (Notification<ArtificialWonderDestroyedNotificationData> x, NotificationContext y) => NotificationsController.GetArtificialWonderDestroyedDescription(x, y),
				Focus = (Notification<ArtificialWonderDestroyedNotificationData> x, NotificationContext y) => NotificationsController.FocusArtificialWonderDestroyed(x, y)
			}),
			// 9
			NotificationDataConfig.Create(new NotificationDataConfigImpl<HolySiteDestroyedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.GetHolySiteDestroyedWindow(),
				GetTitle = (Notification<HolySiteDestroyedNotificationData> x, NotificationContext y) => NotificationsController.GetHolySiteDestroyedTitle(x, y),
				GetDescription = (Notification<HolySiteDestroyedNotificationData> x, NotificationContext y) => NotificationsController.GetHolySiteDestroyedDescription(x, y),
				Focus = (Notification<HolySiteDestroyedNotificationData> x, NotificationContext y) => NotificationsController.FocusHolySiteDestroyed(x, y)
			}),
			// 10
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ReligionChangedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.GetReligionChangedWindow(),
				GetDescription = (Notification<ReligionChangedNotificationData> x, NotificationContext y) => NotificationsController.GetReligionChangedDescription(x, y),
				Focus = (Notification<ReligionChangedNotificationData> x, NotificationContext y) => NotificationsController.ShowReligionTenets(x, y)
			}),
			// 11
			NotificationDataConfig.Create(new NotificationDataConfigImpl<BattleWonNotificationData>
			{
				IsStackable = false,
				ShouldIgnore = (Notification<BattleWonNotificationData> notification) => NotificationsController.IsBattleWonSiegeWithoutSettlement(notification),
				GetTitle = (Notification<BattleWonNotificationData> x, NotificationContext y) => NotificationsController.GetBattleWonTitle(x, y),
				GetDescription = (Notification<BattleWonNotificationData> x, NotificationContext y) => NotificationsController.GetBattleWonDescription(x, y),
				Focus = (Notification<BattleWonNotificationData> x, NotificationContext y) => NotificationsController.FocusBattleWon(x, y)
			}),
			// 12
			NotificationDataConfig.Create(new NotificationDataConfigImpl<BattleLostNotificationData>
			{
				IsStackable = false,
				GetTitle = (Notification<BattleLostNotificationData> x, NotificationContext y) => NotificationsController.GetBattleLostTitle(x, y),
				ShouldIgnore = (Notification<BattleLostNotificationData> notification) => NotificationsController.IsBattleLostSiegeWithoutSettlement(notification),
				GetDescription = (Notification<BattleLostNotificationData> x, NotificationContext y) => NotificationsController.GetBattleLostDescription(x, y),
				Focus = (Notification<BattleLostNotificationData> x, NotificationContext y) => NotificationsController.FocusBattleLost(x, y)
			}),
			// 13
			NotificationDataConfig.Create(new NotificationDataConfigImpl<BombardmentSufferedNotificationData>
			{
				GetTitle = (Notification<BombardmentSufferedNotificationData> x, NotificationContext y) => NotificationsController.GetBombardmentSufferedTitle(x, y),
				GetDescription = (Notification<BombardmentSufferedNotificationData> x, NotificationContext y) => NotificationsController.GetBombardmentSufferedDescription(x, y),
				IsStackable = false,
				Focus = (Notification<BombardmentSufferedNotificationData> x, NotificationContext y) => NotificationsController.FocusBombardmentSuffered(x, y)
			}),
			// 14
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarDeclaredNotificationData>
			{
				GetTitle = (Notification<WarDeclaredNotificationData> x, NotificationContext y) => "%WarDeclaredNotificationTitle",
				GetDescription = (Notification<WarDeclaredNotificationData> x, NotificationContext y) => NotificationsController.GetWarDeclaredDescription(x, y),
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetWarDeclaredIntrusiveWindow(),
				Focus = (Notification<WarDeclaredNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnWarDeclaredClicked(x, y)
			}),
			// 15
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CanceledNuclearStrikeNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				GetTitle = (Notification<CanceledNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCanceledNuclearStrikeTitle(x, y),
				GetDescription = (Notification<CanceledNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCanceledNuclearStrikeDescription(x, y),
				Focus = (Notification<CanceledNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCanceledNuclearStrikeClicked(x, y)
			}),
			// 16
			NotificationDataConfig.Create(new NotificationDataConfigImpl<BankrupcyStartedNotificationData>()),
			// 17
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityCrisisNotificationData>
			{
				GetTitle = (Notification<CityCrisisNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCityCrisisTitle(x, y),
				GetDescription = (Notification<CityCrisisNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCityCrisisDescription(x, y),
				IsStackable = true,
				CanAutoFocus = true,
				Focus = (Notification<CityCrisisNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCityCrisisClicked(x, y)
			}),
			// 18
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityFreedByThirdPartyNotificationData>
			{
				IsStackable = true,
				GetTitle = (Notification<CityFreedByThirdPartyNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCityFreedByThirdPartyTitle(x, y),
				GetDescription = (Notification<CityFreedByThirdPartyNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCityFreedByThirdPartyDescription(x, y),
				Focus = (Notification<CityFreedByThirdPartyNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCityFreedByThirdPartyClicked(x, y)
			}),
			// 19
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityOwnerChangedNotificationData>
			{
				GetTitle = (Notification<CityOwnerChangedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCityOwnerChangedTitle(x, y),
				CanAutoFocus = true,
				Focus = (Notification<CityOwnerChangedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCityOwnerChangedClicked(x, y)
			}),
			// 20
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityStagnationNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<CityStagnationNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCityStagnationTitle(x, y),
				CanAutoFocus = true,
				Focus = (Notification<CityStagnationNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCityStagnationClicked(x, y)
			}),
			// 21
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityStarvationNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<CityStarvationNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCityStarvationTitle(x, y),
				GetDescription = (Notification<CityStarvationNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCityStarvationDescription(x, y),
				CanAutoFocus = true,
				Focus = (Notification<CityStarvationNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCityStarvationClicked(x, y),
				GetNarratorData = (Notification<CityStarvationNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCityStarvationNarratorData(x, y)
			}),
			// 22
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CityThreatOfStarvationNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<CityThreatOfStarvationNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCityThreatOfStarvationTitle(x, y),
				CanAutoFocus = true,
				Focus = (Notification<CityThreatOfStarvationNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCityThreatOfStarvationClicked(x, y)
			}),
			// 23
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CivicsForcedNotificationData>
			{
				Focus = (Notification<CivicsForcedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCivicsForcedClicked(x, y)
			}),
			// 24
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CivicsPointGainNotificationData>
			{
				GetDescription = (Notification<CivicsPointGainNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCivicsPointGainDescription(x, y),
				Focus = (Notification<CivicsPointGainNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCivicsPointGainClicked(x, y)
			}),
			// 25
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CompetitiveDeedLockedNotificationData>
			{
				GetDescription = (Notification<CompetitiveDeedLockedNotificationData> x, NotificationContext y) => "%CompetitiveDeedLockedNotificationDescription",
				GetNarratorData = (Notification<CompetitiveDeedLockedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCompetitiveDeedLockedNarratorData(x, y),
				Focus = (Notification<CompetitiveDeedLockedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCompetitiveDeedLockedClicked(x, y)
			}),
			// 26
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CulturalConversionEndedNotificationData>
			{
				GetDescription = (Notification<CulturalConversionEndedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCulturalConversionEndedDescription(x, y),
				IsStackable = true,
				Focus = (Notification<CulturalConversionEndedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCulturalConversionEndedClicked(x, y)
			}),
			// 27
			NotificationDataConfig.Create(new NotificationDataConfigImpl<YouCanForceASurrenderNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetYouCanForceASurrenderIntrusiveWindow(),
				GetTitle = (Notification<YouCanForceASurrenderNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetYouCanForceASurrenderTitle(x, y),
				GetDescription = (Notification<YouCanForceASurrenderNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetYouCanForceASurrenderDescription(x, y),
				Focus = (Notification<YouCanForceASurrenderNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnYouCanForceASurrenderClicked(x, y)
			}),
			// 28
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CompetitiveDeedWonByYouNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetCompetitiveDeedWonByYouIntrusiveWindow(),
				GetNarratorData = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCompetitiveDeedWonByYouNarratorData(x, y),
				GetTitle = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCompetitiveDeedWonByYouTitle(x, y),
				GetDescription = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCompetitiveDeedWonByYouDescription(x, y),
				GetArtwork = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCompetitiveDeedWonByYouImage(x, y),
				CanFocus = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.CanFocusCompetitiveDeedWonByYou(x, y),
				Focus = (Notification<CompetitiveDeedWonByYouNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCompetitiveDeedWonByYouClicked(x, y)
			}),
			// 29
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CultureConversionStartedNotificationData>
			{
				GetDescription = (Notification<CultureConversionStartedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCultureConversionStartedDescription(x, y),
				CanAutoFocus = true,
				Focus = (Notification<CultureConversionStartedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCultureConversionStartedClicked(x, y)
			}),
			// 30
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CulturalOsmosisEventTriggeredNotificationData>
			{
				CanAutoFocus = true,
				Focus = (Notification<CulturalOsmosisEventTriggeredNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCulturalOsmosisEventTriggeredClicked(x, y)
			}),
			// 31
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CuriosityCollectedNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<CuriosityCollectedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCuriosityCollectedDescription(x, y),
				CanAutoFocus = true,
				Focus = (Notification<CuriosityCollectedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnCuriosityCollectedClicked(x, y)
			}),
			// 32
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DiplomaticAgreementRefusedNotificationData>
			{
				ShouldIgnore = (Notification<DiplomaticAgreementRefusedNotificationData> notification) => NotificationsController.notificationCallbacks.IsDiplomaticAgreementRefusedInitiatedByLocalEmpire(notification),
				GetTitle = (Notification<DiplomaticAgreementRefusedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetDiplomaticAgreementRefusedTitle(x, y),
				GetDescription = (Notification<DiplomaticAgreementRefusedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetDiplomaticAgreementRefusedDescription(x, y),
				Focus = (Notification<DiplomaticAgreementRefusedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnDiplomaticAgreementRefusedClicked(x, y)
			}),
			// 33
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DiplomaticAgreementSignedNotificationData>
			{
				ShouldIgnore = (Notification<DiplomaticAgreementSignedNotificationData> notification) => NotificationsController.notificationCallbacks.IsDiplomaticAgreementSignedInitiatedByLocalEmpire(notification),
				GetTitle = (Notification<DiplomaticAgreementSignedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetDiplomaticAgreementSignedTitle(x, y),
				GetDescription = (Notification<DiplomaticAgreementSignedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetDiplomaticAgreementSignedDescription(x, y),
				Focus = (Notification<DiplomaticAgreementSignedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnDiplomaticAgreementSignedClicked(x, y)
			}),
			// 34
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DiplomaticFirstMeetNotificationData>
			{
				GetDescription = (Notification<DiplomaticFirstMeetNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetDiplomaticFirstMeetDescription(x, y),
				Focus = (Notification<DiplomaticFirstMeetNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnDiplomaticFirstMeetClicked(x, y),
			}),
			// 35
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EmpireHasBeenEliminatedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetEmpireHasBeenEliminatedImmersiveWindow(),
				GetTitle = (Notification<EmpireHasBeenEliminatedNotificationData> x, NotificationContext y) => "%EmpireHasBeenEliminatedNotificationTitle",
				GetDescription = (Notification<EmpireHasBeenEliminatedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetEmpireHasBeenEliminatedDescription(x, y),
			}),
			// 36
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EndGameNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetEndGameImmersiveWindow(),
				GetArtwork = (Notification<EndGameNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetEndGameImage(x, y),
				GetLongDescription = (Notification<EndGameNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetEndGameDescription(x, y),
			}),
			// 37
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FinalEraNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetFinalEraImmersiveWindow(),
				GetDescription = (Notification<FinalEraNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFinalEraDescription(x, y),
			}),
			// 38
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EndGameApproachingNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetEndGameApproachingImmersiveWindow(),
				GetArtwork = (Notification<EndGameApproachingNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetEndGameApproachingImage(x, y),
				GetLongDescription = (Notification<EndGameApproachingNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetEndGameApproachingDescription(x, y),
			}),
			// 39
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EraStarUnlockedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.GetEraStarUnlockedImmersiveWindow(),
				GetContextTitle = (Notification<EraStarUnlockedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetEraStarUnlockedName(x, y),
				GetTitle = (Notification<EraStarUnlockedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetEraStarUnlockedTitle(x, y),
				GetDescription = (Notification<EraStarUnlockedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetEraStarUnlockedDescription(x, y),
				Focus = (Notification<EraStarUnlockedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnEraStarUnlockedClicked(x, y)
			}),
			// 40
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FactionEvolutionNotification>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetFactionEvolutionImmersiveWindow(),
				GetDescription = (Notification<FactionEvolutionNotification> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFactionEvolutionDescription(x, y),
				Focus = (Notification<FactionEvolutionNotification> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnFactionEvolutionClicked(x, y)
			}),
			// 41
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FiredNuclearStrikeNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				GetTitle = (Notification<FiredNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFiredNuclearStrikeTitle(x, y),
				GetDescription = (Notification<FiredNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFiredNuclearStrikeDescription(x, y),
				Focus = (Notification<FiredNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnFiredNuclearStrikeClicked(x, y)
			}),
			// 42
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FirstArmyRespawnedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetFirstArmyRespawnedImmersiveWindow(),
				Focus = (Notification<FirstArmyRespawnedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnFirstArmyRespawnedClicked(x, y),
			}),
			// 43
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FirstNationalProjectFinishedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetFirstNationalProjectFinishedImmersiveWindow(),
				GetArtwork = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFirstNationalProjectFinishedImage(x, y),
				GetTitle = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFirstNationalProjectFinishedTitle(x, y),
				GetDescription = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFirstNationalProjectFinishedDescription(x, y),
				GetLongDescription = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFirstNationalProjectFinishedLongDescription(x, y),
				GetPicto = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFirstNationalProjectFinishedIcon(x, y),
				CanAutoFocus = true,
				Focus = (Notification<FirstNationalProjectFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnFirstNationalProjectFinishedClicked(x, y)
			}),
			// 44
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FirstNuclearStrikeNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetFirstNuclearStrikeImmersiveWindow(),
				GetNarratorData = (Notification<FirstNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFirstNuclearStrikeNarratorData(x, y),
				CanAutoFocus = true,
				Focus = (Notification<FirstNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnFirstNuclearStrikeClicked(x, y)
			}),
			// 45
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ForcedToSurrenderNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.GetForcedToSurrenderWindow(),
				GetTitle = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetForcedToSurrenderTitle(x, y),
				GetDescription = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetForcedToSurrenderDescription(x, y),
				Focus = (Notification<ForcedToSurrenderNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnForcedToSurrenderClicked(x, y)
			}),
			// 46
			NotificationDataConfig.Create(new NotificationDataConfigImpl<GrievanceAvailableNotificationData>
			{
				Focus = (Notification<GrievanceAvailableNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnGrievanceAvailableClicked(x, y)
			}),
			// 47
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NationalProjectFinishedNotificationData>
			{
				GetTitle = (Notification<NationalProjectFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetNationalProjectFinishedTitle(x, y),
				GetDescription = (Notification<NationalProjectFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetNationalProjectFinishedDescription(x, y),
				Focus = (Notification<NationalProjectFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusNationalProjectFinished(x, y)
			}),
			// 48
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NationalProjectOwnedFinishedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationHandlers.GetNationalProjectFinishedWindow(),
				GetTitle = (Notification<NationalProjectOwnedFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetNationalProjectOwnedFinishedTitle(x, y),
				GetDescription = (Notification<NationalProjectOwnedFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetNationalProjectOwnedFinishedDescription(x, y),
				Focus = (Notification<NationalProjectOwnedFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusNationalProjectOwnedFinished(x, y)
			}),
			// 49
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NoRemainingCityOrArmyNotificationData>
			{
				IsStackable = true,
				GetTitle = (Notification<NoRemainingCityOrArmyNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetNoRemainingCityOrArmyTitle(x, y),
				GetDescription = (Notification<NoRemainingCityOrArmyNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetNoRemainingCityOrArmyDescription(x, y),
				Focus = (Notification<NoRemainingCityOrArmyNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.OnNoRemainingCityOrArmyClicked(x, y)
			}),
			// 50
			NotificationDataConfig.Create(new NotificationDataConfigImpl<GrievanceForgivenNotificationData>
			{
				GetTitle = (Notification<GrievanceForgivenNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetGrievanceForgivenTitle(x, y),
				GetDescription = (Notification<GrievanceForgivenNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetGrievanceForgivenDescription(x, y),
				Focus = (Notification<GrievanceForgivenNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusGrievanceForgiven(x, y)
			}),
			// 51
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NationalProject_SpaceLaunch_Failure_Data>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationHandlers.GetSpaceLaunchWindow(),
				GetDescription = (Notification<NationalProject_SpaceLaunch_Failure_Data> x, NotificationContext y) => NotificationsController.notificationHandlers.GetSpaceLaunchFailureDescription(x, y),
				CanAutoFocus = true,
				Focus = (Notification<NationalProject_SpaceLaunch_Failure_Data> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusSpaceLaunchFailure(x, y)
			}),
			// 52
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NationalProject_SpaceLaunch_Success_Data>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationHandlers.GetSpaceLaunchWindow(),
				GetDescription = (Notification<NationalProject_SpaceLaunch_Success_Data> x, NotificationContext y) => NotificationsController.notificationHandlers.GetSpaceLaunchSuccessDescription(x, y),
				CanAutoFocus = true,
				Focus = (Notification<NationalProject_SpaceLaunch_Success_Data> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusSpaceLaunchSuccess(x, y)
			}),
			// 53
			NotificationDataConfig.Create(new NotificationDataConfigImpl<NaturalWonderDiscoveredNotificationData>
			{
				GetTitle = (Notification<NaturalWonderDiscoveredNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetNaturalWonderDiscoveredTitle(x, y),
				GetDescription = (Notification<NaturalWonderDiscoveredNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetNaturalWonderDiscoveredDescription(x, y),
				GetNarratorData = (Notification<NaturalWonderDiscoveredNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetNaturalWonderDiscoveredNarratorData(x, y),
				CanAutoFocus = true,
				Focus = (Notification<NaturalWonderDiscoveredNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusNaturalWonderDiscovered(x, y)
			}),
			// 54
			NotificationDataConfig.Create(new NotificationDataConfigImpl<LandmarkDiscoveredNotificationData>
			{
				GetTitle = (Notification<LandmarkDiscoveredNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetLandmarkDiscoveredTitle(x, y),
				GetDescription = (Notification<LandmarkDiscoveredNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetLandmarkDiscoveredDescription(x, y),
				GetArtwork = (Notification<LandmarkDiscoveredNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetLandmarkDiscoveredBackground(x, y),
				CanAutoFocus = true,
				IsStackable = true,
				Focus = (Notification<LandmarkDiscoveredNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusLandmarkDiscovered(x, y)
			}),
			// 55
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherEmpireInvestedInYourResourceNotificationData>
			{
				GetDescription = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetResourceInvestmentDescription(x, y),
				CanFocus = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.CanFocusResourceInvestment(x, y),
				Focus = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusResourceInvestment(x, y)
			}),
			// 56
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherEmpireBoughtYouAResourceDepositNotificationData>
			{
				GetDescription = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetResourceDepositBoughtDescription(x, y),
				CanFocus = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.CanFocusResourceDepositBought(x, y),
				Focus = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusResourceDepositBought(x, y)
			}),
			// 57
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherEmpireResignedNotificationData>
			{
				GetDescription = (Notification<OtherEmpireResignedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetOtherEmpireResignedDescription(x, y),
				GetIntrusiveWindow = () => NotificationsController.notificationHandlers.GetOtherEmpireResignedWindow()
			}),
			// 58
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherFactionEvolutionNotification>
			{
				IsStackable = true,
				GetDescription = (Notification<OtherFactionEvolutionNotification> x, NotificationContext y) => NotificationsController.notificationHandlers.GetOtherFactionEvolutionDescription(x, y)
			}),
			// 59
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PollutionAtmosphereIncreasedFirstTimeNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationHandlers.GetOtherFactionEvolutionWindow(),
				GetDescription = (Notification<PollutionAtmosphereIncreasedFirstTimeNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetPollutionAtmosphereFirstTimeDescription(x, y),
			}),
			// 60
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PollutionAtmosphereIncreasedNotificationData>
			{
				GetDescription = (Notification<PollutionAtmosphereIncreasedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetPollutionAtmosphereDescription(x, y),
			}),
			// 61
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PollutionTerritoryIncreasedNotificationData>
			{
				CanFocus = (Notification<PollutionTerritoryIncreasedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.CanFocusPollutionTerritory(x, y),
				Focus = (Notification<PollutionTerritoryIncreasedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusPollutionTerritory(x, y),
				GetDescription = (Notification<PollutionTerritoryIncreasedNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetPollutionTerritoryDescription(x, y)
			}),
			// 62
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PopulationGainNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<PopulationGainNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetPopulationGainTitle(x, y),
				GetDescription = (Notification<PopulationGainNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetPopulationGainDescription(x, y),
				CanAutoFocus = true,
				Focus = (Notification<PopulationGainNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusPopulationGain(x, y)
			}),
			// 63
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PopulationLossMigrationNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<PopulationLossMigrationNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetPopulationLossMigrationTitle(x, y),
				GetDescription = (Notification<PopulationLossMigrationNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetPopulationLossMigrationDescription(x, y),
				CanAutoFocus = true,
				Focus = (Notification<PopulationLossMigrationNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusPopulationLossMigration(x, y)
			}),
			// 64
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PopulationLossStarvationNotificationData>
			{
				IsStackable = true,
				GetContextTitle = (Notification<PopulationLossStarvationNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetPopulationLossStarvationTitle(x, y),
				GetDescription = (Notification<PopulationLossStarvationNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetPopulationLossStarvationDescription(x, y),
				CanAutoFocus = true,
				Focus = (Notification<PopulationLossStarvationNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusPopulationLossStarvation(x, y)
			}),
			// 65
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PopulationStolenNotificationData>
			{
				IsStackable = true,
				GetTitle = (Notification<PopulationStolenNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetPopulationStolenTitle(x, y),
				GetDescription = (Notification<PopulationStolenNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetPopulationStolenDescription(x, y),
				Focus = (Notification<PopulationStolenNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnPopulationStolenClicked(x, y)
			}),
			// 66
			NotificationDataConfig.Create(new NotificationDataConfigImpl<PreparingNuclearStrikeNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				GetTitle = (Notification<PreparingNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetPreparingNuclearStrikeTitle(x, y),
				GetDescription = (Notification<PreparingNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetPreparingNuclearStrikeDescription(x, y),
				Focus = (Notification<PreparingNuclearStrikeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnPreparingNuclearStrikeClicked(x, y)
			}),
			// 67
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RansackedNotificationData>
			{
				CanAutoFocus = true,
				Focus = (Notification<RansackedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnRansackedClicked(x, y)
			}),
			// 68
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RansackSuccessfulByYouNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				Focus = (Notification<RansackSuccessfulByYouNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnRansackSuccessfulByYouClicked(x, y),
				GetNarratorData = (Notification<RansackSuccessfulByYouNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetRansackSuccessfulByYouNarratorData(x, y)
			}),
			// 69
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RansackSuccessfulOnYouNotificationData>
			{
				IsStackable = true,
				CanAutoFocus = true,
				Focus = (Notification<RansackSuccessfulOnYouNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnRansackSuccessfulOnYouClicked(x, y)
			}),
			// 70
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ReligiousConversionStartedNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<ReligiousConversionStartedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetReligiousConversionStartedDescription(x, y),
				Focus = (Notification<ReligiousConversionStartedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnReligiousConversionStartedClicked(x, y)
			}),
			// 71
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ReligiousConversionEndedNotificationData>
			{
				GetTitle = (Notification<ReligiousConversionEndedNotificationData> x, NotificationContext y) => "%ReligionConversionEndedNotificationTitle",
				GetDescription = (Notification<ReligiousConversionEndedNotificationData> x, NotificationContext y) => "%ReligionConversionEndedNotificationDescription",
				IsStackable = true,
				Focus = (Notification<ReligiousConversionEndedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnReligiousConversionEndedClicked(x, y)
			}),
			// 72
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RentLastTurnNotificationData>
			{
				Focus = (Notification<RentLastTurnNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnRentLastTurnClicked(x, y),
			}),
			// 73
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RevolutionFinishedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetRevolutionFinishedIntrusiveWindow(),
				Focus = (Notification<RevolutionFinishedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnRevolutionFinishedClicked(x, y),
			}),
			// 74
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RevolutionHappeningNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetRevolutionHappeningIntrusiveWindow(),
				GetNarratorData = (Notification<RevolutionHappeningNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetRevolutionHappeningNarratorData(x, y),
				Focus = (Notification<RevolutionHappeningNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnRevolutionHappeningClicked(x, y)
			}),
			// 75
			NotificationDataConfig.Create(new NotificationDataConfigImpl<RevolutionIsComingNotificationData>
			{
				Focus = (Notification<RevolutionIsComingNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnRevolutionIsComingClicked(x, y),
			}),
			// 76
			NotificationDataConfig.Create(new NotificationDataConfigImpl<StatusCategoryCanceledNotificationData>
			{
				NotificationDataWrapperType = typeof(NotificationDataWrapper_StatusCategoryCanceled),
			}),
			// 77
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TechnologyCompletedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetTechnologyCompletedIntrusiveWindow(),
				GetNarratorData = (Notification<TechnologyCompletedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetTechnologyCompletedNarratorData(x, y),
				GetTitle = (Notification<TechnologyCompletedNotificationData> x, NotificationContext y) => "%TechnologyCompletedNotificationTitle",
				GetLongDescription = (Notification<TechnologyCompletedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetTechnologyCompletedLongDescription(x, y),
				GetArtwork = (Notification<TechnologyCompletedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetTechnologyCompletedImage(x, y),
				Focus = (Notification<TechnologyCompletedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnTechnologyCompletedClicked(x, y),
			}),
			// 78
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TenetChosenNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetTenetChosenIntrusiveWindow(),
				GetTitle = (Notification<TenetChosenNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetTenetChosenTitle(x, y),
				GetDescription = (Notification<TenetChosenNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetTenetChosenDescription(x, y),
				Focus = (Notification<TenetChosenNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnTenetChosenClicked(x, y)
			}),
			// 79
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<TradeNotificationData> x, NotificationContext y) => tradeForwardNotificationDataDescription,
				CanAutoFocus = true,
				Focus = (Notification<TradeNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnTradeClicked(x, y),
			}),
			// 80
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeRoadDestroyedOriginNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<TradeRoadDestroyedOriginNotificationData> x, NotificationContext y) => tradeForwardNotificationDataDescription,
				Focus = (Notification<TradeRoadDestroyedOriginNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnTradeRoadDestroyedOriginClicked(x, y)
			}),
			// 81
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeRoadDestroyedDestinationNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<TradeRoadDestroyedDestinationNotificationData> x, NotificationContext y) => tradeForwardNotificationDataDescription,
				Focus = (Notification<TradeRoadDestroyedDestinationNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnTradeRoadDestroyedDestinationClicked(x, y)
			}),
			// 82
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeRoadFreezedOriginNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<TradeRoadFreezedOriginNotificationData> x, NotificationContext y) => tradeForwardNotificationDataDescription,
				Focus = (Notification<TradeRoadFreezedOriginNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnTradeRoadFreezedOriginClicked(x, y)
			}),
			// 83
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeRoadFreezedDestinationNotificationData>
			{
				IsStackable = true,
				GetDescription = (Notification<TradeRoadFreezedDestinationNotificationData> x, NotificationContext y) => tradeForwardNotificationDataDescription,
				Focus = (Notification<TradeRoadFreezedDestinationNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnTradeRoadFreezedDestinationClicked(x, y)
			}),
			// 84
			NotificationDataConfig.Create(new NotificationDataConfigImpl<TradeRansackGainedNotificationData>
			{
				IsStackable = true,
				GetStackableDescription = (Notification[] x, int y) => NotificationsController.notificationCallbacks.GetTradeRansackGainedStackableDescription(x, y),
				CanAutoFocus = true,
				Focus = (Notification<TradeRansackGainedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnTradeRansackGainedClicked(x, y)
			}),
			// 85
			NotificationDataConfig.Create(new NotificationDataConfigImpl<YourEmpireHasBeenEliminatedNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetYourEmpireHasBeenEliminatedIntrusiveWindow(),
				GetDescription = (Notification<YourEmpireHasBeenEliminatedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetYourEmpireHasBeenEliminatedDescription(x, y),
			}),
			// 86
			NotificationDataConfig.Create(new NotificationDataConfigImpl<FameChallengeResultNotificationData>
			{
				GetDescription = (Notification<FameChallengeResultNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetFameChallengeResultDescription(x, y),
				Focus = (Notification<FameChallengeResultNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.OnFameChallengeResultClicked(x, y),
			}),
			// 87
			NotificationDataConfig.Create(new NotificationDataConfigImpl<MoodMessageNotificationData>
			{
				GetDescription = (Notification<MoodMessageNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetMoodMessageDescription(x, y),
				Focus = (Notification<MoodMessageNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.ShowMoodMessageDiplomacy(x, y),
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
				GetDescription = (Notification<DemandsReceivedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetDemandsReceivedDescription(x, y),
				Focus = ((Notification<DemandsReceivedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.ShowDemandsReceivedDiplomacy(x, y)),
			}),
			// 91
			NotificationDataConfig.Create(new NotificationDataConfigImpl<VassalageBrokenBetweenThirdPartiesNotificationData>
			{
				GetDescription = (Notification<VassalageBrokenBetweenThirdPartiesNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetVassalageBrokenBetweenThirdPartiesDescription(x, y),
			}),
			// 92
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarEndedByWhitePeaceNotificationData>
			{
				Focus = (Notification<WarEndedByWhitePeaceNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.ShowWarEndedByWhitePeaceDiplomacy(x, y),
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetWarEndedByWhitePeaceWindow(),
				GetTitle = (Notification<WarEndedByWhitePeaceNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetWarEndedByWhitePeaceTitle(x, y),
				GetDescription = (Notification<WarEndedByWhitePeaceNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetWarEndedByWhitePeaceDescription(x, y),
			}),
			// 93
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarEndedBySurrenderNotificationData>
			{
				Focus = (Notification<WarEndedBySurrenderNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.ShowWarEndedBySurrenderDiplomacy(x, y),
				GetIntrusiveWindow = () => NotificationsController.notificationCallbacks.GetWarEndedBySurrenderWindow(),
				GetTitle = (Notification<WarEndedBySurrenderNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetWarEndedBySurrenderTitle(x, y),
				GetDescription = (Notification<WarEndedBySurrenderNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetWarEndedBySurrenderDescription(x, y),
			}),
			// 94
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarEndedBySubmissionNotificationData>
			{
				GetDescription = (Notification<WarEndedBySubmissionNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetWarEndedBySubmissionDescription(x, y),
			}),
			// 95
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarDeclaredBetweenThirdPartiesNotificationData>
			{
				GetDescription = (Notification<WarDeclaredBetweenThirdPartiesNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetWarDeclaredBetweenThirdPartiesDescription(x, y),
			}),
			// 96
			NotificationDataConfig.Create(new NotificationDataConfigImpl<WarEndedBetweenThirdPartiesNotificationData>
			{
				GetDescription = (Notification<WarEndedBetweenThirdPartiesNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetWarEndedBetweenThirdPartiesDescription(x, y),
			}),
			// 97
			NotificationDataConfig.Create(new NotificationDataConfigImpl<AllianceBrokenNotificationData>
			{
				GetTitle = (Notification<AllianceBrokenNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetAllianceBrokenTitle(x, y),
				GetDescription = (Notification<AllianceBrokenNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetAllianceBrokenDescription(x, y),
			}),
			// 98
			NotificationDataConfig.Create(new NotificationDataConfigImpl<AllianceEndedBetweenThirdPartiesNotificationData>
			{
				GetDescription = (Notification<AllianceEndedBetweenThirdPartiesNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetAllianceEndedBetweenThirdPartiesDescription(x, y),
			}),
			// 99
			NotificationDataConfig.Create(new NotificationDataConfigImpl<AllianceStartedNotificationData>
			{
				GetDescription = (Notification<AllianceStartedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetAllianceStartedDescription(x, y),
			}),
			// 100
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OpponentBadgeUpdatedNotificationData>
			{
				GetDescription = (Notification<OpponentBadgeUpdatedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetOpponentBadgeUpdatedDescription(x, y),
				Focus = (Notification<OpponentBadgeUpdatedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.ShowOpponentBadgeUpdatedDiplomacy(x, y)
			}),
			// 101
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DemandsAcceptedNotificationData>
			{
				GetTitle = (Notification<DemandsAcceptedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetDemandsAcceptedTitle(x, y),
				GetDescription = (Notification<DemandsAcceptedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetDemandsAcceptedDescription(x, y),
			}),
			// 102
			NotificationDataConfig.Create(new NotificationDataConfigImpl<MilitaryAgreementsDowngradedNotificationData>
			{
				GetTitle = (Notification<MilitaryAgreementsDowngradedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetMilitaryAgreementsDowngradedTitle(x, y),
				GetDescription = (Notification<MilitaryAgreementsDowngradedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetMilitaryAgreementsDowngradedDescription(x, y),
			}),
			// 103
			NotificationDataConfig.Create(new NotificationDataConfigImpl<EconomicalAgreementsDowngradedNotificationData>
			{
				GetTitle = (Notification<EconomicalAgreementsDowngradedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetEconomicalAgreementsDowngradedTitle(x, y),
				GetDescription = (Notification<EconomicalAgreementsDowngradedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetEconomicalAgreementsDowngradedDescription(x, y),
			}),
			// 104
			NotificationDataConfig.Create(new NotificationDataConfigImpl<CulturalAgreementsDowngradedNotificationData>
			{
				GetTitle = (Notification<CulturalAgreementsDowngradedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCulturalAgreementsDowngradedTitle(x, y),
				GetDescription = (Notification<CulturalAgreementsDowngradedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetCulturalAgreementsDowngradedDescription(x, y),
			}),
			// 105
			NotificationDataConfig.Create(new NotificationDataConfigImpl<InformationAgreementsDowngradedNotificationData>
			{
				GetTitle = (Notification<InformationAgreementsDowngradedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetInformationAgreementsDowngradedTitle(x, y),
				GetDescription = (Notification<InformationAgreementsDowngradedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetInformationAgreementsDowngradedDescription(x, y),
			}),
			// 106
			NotificationDataConfig.Create(new NotificationDataConfigImpl<DemandsWithdrawnNotificationData>
			{
				GetTitle = (Notification<DemandsWithdrawnNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetDemandsWithdrawnTitle(x, y),
				GetDescription = (Notification<DemandsWithdrawnNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetDemandsWithdrawnDescription(x, y),
			}),
			// 107
			NotificationDataConfig.Create(new NotificationDataConfigImpl<GrievanceRenouncedNotificationData>
			{
				GetTitle = (Notification<GrievanceRenouncedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetGrievanceRenouncedTitle(x, y),
				GetDescription = (Notification<GrievanceRenouncedNotificationData> x, NotificationContext y) => NotificationsController.notificationCallbacks.GetGrievanceRenouncedDescription(x, y),
			}),
			// 108
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OpponentMoraleLowNotificationData>
			{
				GetDescription = (Notification<OpponentMoraleLowNotificationData> x, NotificationContext y) => NotificationsController.GetOpponentMoraleLowDescription(x, y),
			}),
			// 109
			NotificationDataConfig.Create(new NotificationDataConfigImpl<YourMoraleLowNotificationData>
			{
				GetDescription = (Notification<YourMoraleLowNotificationData> x, NotificationContext y) => NotificationsController.GetYourMoraleLowDescription(x, y),
			}),
			// 110
			NotificationDataConfig.Create(new NotificationDataConfigImpl<StateShareTutorialNotificationData>
			{
				GetIntrusiveWindow = () => NotificationsController.GetStateShareTutorialWindow(),
			}),
			// 111
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherEmpireInvestedInYourResourceNotificationData>
			{
				GetDescription = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetResourceInvestmentDescription(x, y),
				CanFocus = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.CanFocusResourceInvestment(x, y),
				Focus = (Notification<OtherEmpireInvestedInYourResourceNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusResourceInvestment(x, y)
			}),
			// 112
			NotificationDataConfig.Create(new NotificationDataConfigImpl<OtherEmpireBoughtYouAResourceDepositNotificationData>
			{
				GetDescription = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.GetResourceDepositBoughtDescription(x, y),
				CanFocus = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.CanFocusResourceDepositBought(x, y),
				Focus = (Notification<OtherEmpireBoughtYouAResourceDepositNotificationData> x, NotificationContext y) => NotificationsController.notificationHandlers.FocusResourceDepositBought(x, y)
			}),
			// 113
			NotificationDataConfig.Create(new NotificationDataConfigImpl<ArmyStartsStealingTerritoryNotificationData>
			{
				GetDescription = (Notification<ArmyStartsStealingTerritoryNotificationData> x, NotificationContext y) => NotificationsController.GetArmyStartsStealingTerritoryDescription(x, y),
				CanFocus = (Notification<ArmyStartsStealingTerritoryNotificationData> x, NotificationContext y) => NotificationsController.CanFocusArmyStartsStealingTerritory(x, y),
			}),
		};
	}
}
