/*
 * Builds the text, images and click actions for one group of notification types: curiosity loot,
 * diplomatic agreements and first meetings, empire elimination, end game and final era, era stars,
 * faction evolution, nuclear strikes, army respawn, national projects, surrender and grievances.
 * Each getter reads the notification's Data and the current presentation snapshot, picks a UI
 * mapper, and passes that mapper's localization key with values to TextUtils.Localize. Click
 * handlers move the camera, change the cursor or open a window, and return true when they act.
 * Several description builders share GameUtils.StringBuilder: they clear it before appending and
 * read it with ToString, so each call must finish before another user of that builder starts.
 */
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.GameOptions;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using Context = Cyrotor.Mercury.UI.NotificationContext;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.Presentation.Presentation;
	using static Cyrotor.Mercury.UI.Utils;
	public partial class NotificationsController : INotificationsController
	{
		private sealed partial class NotificationCallbacks
		{
			/// <summary>
			/// Produces the curiosity description from two values: the curiosity's localized title
			/// and the loot text the local empire received. The loot is read from the snapshot's
			/// extended collectible table at the notification's pool index.
			/// </summary>
			internal string GetCuriosityCollectedDescription(Notification<CuriosityCollectedNotificationData> notif, Context context)
			{
				// A pool index of -1 means the notification has no extended collectible entry, so
				// a fallback key is returned instead of indexing the table with -1.
				if (notif.Data.PoolAllocationIndex == -1)
				{
					return "%BackwardCompatFallback";
				}
				GameSnapshot.Data.ExtendedCollectibleInfo extendedCollectibleInfo = Snapshots.GameSnapshot.PresentationData.ExtendedInfoPerCollectibleInfoIndex[notif.Data.PoolAllocationIndex];
				GameUtils.StringBuilder.Clear();
				// Only loot whose EmpireIndex matches the local empire is kept, and the strings
				// are joined with no separator. For example, with three loot entries of which two
				// belong to the local empire, those two localizations are joined end to end. If
				// none match, lootText is empty.
				for (int i = 0; i < extendedCollectibleInfo.LootCount; i++)
				{
					LootInfo loot = extendedCollectibleInfo[i];
					if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == loot.EmpireIndex)
					{
						GameUtils.StringBuilder.Append(loot.Localization);
					}
				}
				string lootText = GameUtils.StringBuilder.ToString();
				// Clearing after ToString leaves the shared builder empty for its next user.
				GameUtils.StringBuilder.Clear();
				return TextUtils.Localize(DataUtils.GetNotificationUIMapper<CuriosityCollectedNotificationData>().Description, DataUtils.GetLocalizedTitle(notif.Data.CuriosityDefinitionName), lootText, false, false);
			}

			internal bool OnCuriosityCollectedClicked(Notification<CuriosityCollectedNotificationData> notif, Context context)
			{
				// A center ratio of (0.5, 0.5) places the curiosity's tile in the middle of the
				// screen.
				Vector2 centerRatio = new Vector2(0.5f, 0.5f);
				WorldPosition position = new WorldPosition(notif.Data.TileIndex);
				PresentationCameraController.FocusCameraAt(position, centerRatio, 0.05f, 1f);
				return true;
			}

			/// <summary>
			/// The local empire index is read from the snapshot at call time, so the answer follows
			/// the empire the snapshot currently treats as local.
			/// </summary>
			internal bool IsDiplomaticAgreementRefusedInitiatedByLocalEmpire(Notification<DiplomaticAgreementRefusedNotificationData> notif)
			{
				return notif.Data.InitiatorEmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			}

			/// <summary>
			/// Fills the refusal title with the initiator's faction-colored name. If no mapper is
			/// registered, a readable diagnostic string is shown in its place.
			/// </summary>
			internal string GetDiplomaticAgreementRefusedTitle(Notification<DiplomaticAgreementRefusedNotificationData> notif, Context context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<DiplomaticAgreementRefusedNotificationData>();
				if (notificationUIMapper == null)
				{
					return "Invalid uiMapper for 'DiplomaticAgreementRefusedNotificationData'";
				}
				string empireName = GameUtils.GetEmpireName(notif.Data.InitiatorEmpireIndex, EmpireColor.Faction, false, false);
				return TextUtils.Localize(notificationUIMapper.Title, empireName, false);
			}

			internal string GetDiplomaticAgreementRefusedDescription(Notification<DiplomaticAgreementRefusedNotificationData> notif, Context context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<DiplomaticAgreementRefusedNotificationData>();
				if (notificationUIMapper == null)
				{
					return "Invalid uiMapper for 'DiplomaticAgreementRefusedNotificationData'";
				}
				// Looks up the mappers for the current agreement level and the next one. For
				// example, CurrentAgreementsLevel 2 reads the level 2 and level 3 mappers.
				UIMapper currentLevelMapper = GameUtils.GetAgreementUIMapper(notif.Data.AgreementCategory, notif.Data.CurrentAgreementsLevel);
				UIMapper nextLevelMapper = GameUtils.GetAgreementUIMapper(notif.Data.AgreementCategory, notif.Data.CurrentAgreementsLevel + 1);
				string initiatorEmpireName = GameUtils.GetEmpireName(notif.Data.InitiatorEmpireIndex, EmpireColor.Faction, false, false);
				// A missing mapper or title becomes a diagnostic string naming the category and
				// level, so the text still shows which lookup failed.
				string agreementTitle = ((currentLevelMapper == null) ? null : currentLevelMapper.Title) ?? string.Format("Invalid agreement uiMapper for '{0}' at level '{1}'", notif.Data.AgreementCategory, notif.Data.CurrentAgreementsLevel);
				string newLevel = ((nextLevelMapper != null) ? nextLevelMapper.Title : null) ?? string.Format("Invalid agreement uiMapper for '{0}' at level '{1}'", notif.Data.AgreementCategory, notif.Data.CurrentAgreementsLevel + 1);
				// The description takes three values in this order: initiator name, current level
				// title, next level title.
				return TextUtils.Localize(notificationUIMapper.Description, initiatorEmpireName, agreementTitle, newLevel, false, false, false);
			}

			internal bool OnDiplomaticAgreementRefusedClicked(Notification<DiplomaticAgreementRefusedNotificationData> notif, Context context)
			{
				// Picks whichever empire is not the local one. With local empire 0, initiator 0
				// and other 4, the cursor targets 4. With initiator 4, it also targets 4.
				int empireIndex = (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == notif.Data.InitiatorEmpireIndex) ? notif.Data.OtherEmpireIndex : notif.Data.InitiatorEmpireIndex;
				PresentationCursorController.ChangeToDiplomaticCursor(empireIndex, null);
				return true;
			}

			internal bool IsDiplomaticAgreementSignedInitiatedByLocalEmpire(Notification<DiplomaticAgreementSignedNotificationData> notif)
			{
				return notif.Data.InitiatorEmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			}

			internal string GetDiplomaticAgreementSignedTitle(Notification<DiplomaticAgreementSignedNotificationData> notif, Context context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<DiplomaticAgreementSignedNotificationData>();
				if (notificationUIMapper == null)
				{
					return "Invalid uiMapper for 'DiplomaticAgreementSignedNotificationData'";
				}
				string empireName = GameUtils.GetEmpireName(notif.Data.InitiatorEmpireIndex, EmpireColor.Faction, false, false);
				return TextUtils.Localize(notificationUIMapper.Title, empireName, false);
			}

			internal string GetDiplomaticAgreementSignedDescription(Notification<DiplomaticAgreementSignedNotificationData> notif, Context context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<DiplomaticAgreementSignedNotificationData>();
				if (notificationUIMapper == null)
				{
					return "Invalid uiMapper for 'DiplomaticAgreementSignedNotificationData'";
				}
				// Only the title of the signed level is used. A missing mapper becomes a
				// diagnostic string naming the category and level.
				string agreementTitle = GameUtils.GetAgreementUIMapper(notif.Data.SignedAgreementCategory, notif.Data.SignedAgreementsLevel)?.Title ?? string.Format("Invalid agreement uiMapper for '{0}' at level '{1}'", notif.Data.SignedAgreementCategory, notif.Data.SignedAgreementsLevel);
				return TextUtils.Localize(notificationUIMapper.Description, agreementTitle, false);
			}

			internal bool OnDiplomaticAgreementSignedClicked(Notification<DiplomaticAgreementSignedNotificationData> notif, Context context)
			{
				// Uses the same choice of the non-local empire as the refused-agreement click.
				int empireIndex = (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == notif.Data.InitiatorEmpireIndex) ? notif.Data.OtherEmpireIndex : notif.Data.InitiatorEmpireIndex;
				PresentationCursorController.ChangeToDiplomaticCursor(empireIndex, null);
				return true;
			}

			internal string GetDiplomaticFirstMeetDescription(Notification<DiplomaticFirstMeetNotificationData> notif, Context context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<DiplomaticFirstMeetNotificationData>();
				if (notificationUIMapper == null)
				{
					return "Invalid uiMapper for 'DiplomaticFirstMeetNotificationData'";
				}
				string description = notificationUIMapper.Description;
				// The description gets the other empire's faction-colored name as its only value.
				return TextUtils.Localize(description, GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Faction, false, false), false);
			}

			internal bool OnDiplomaticFirstMeetClicked(Notification<DiplomaticFirstMeetNotificationData> notif, Context context)
			{
				PresentationCursorController.ChangeToDiplomaticCursor(notif.Data.OtherEmpireIndex, null);
				return true;
			}

			/// <summary>
			/// Each immersive-window getter in this class returns the window WindowsUtils holds for
			/// the given type. Every getter except the faction evolution one asks for
			/// NotificationImmersiveWindow.
			/// </summary>
			internal IIntrusiveWindow GetDiplomaticFirstMeetImmersiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			internal string GetEmpireHasBeenEliminatedTitle(Notification<EmpireHasBeenEliminatedNotificationData> notif, Context context)
			{
				// This title uses a fixed localization key rather than a mapper lookup.
				string titleKey = "%EmpireHasBeenEliminatedNotificationTitle";
				string empireName = GameUtils.GetEmpireName(notif.Data.EliminatedEmpireIndex, EmpireColor.Faction, false, false);
				return TextUtils.Localize(titleKey, empireName, false);
			}

			internal string GetEmpireHasBeenEliminatedDescription(Notification<EmpireHasBeenEliminatedNotificationData> notif, Context context)
			{
				// In the Immersive context the third GetEmpireName argument is true, and false
				// otherwise. The same flag is used for the initiator name.
				string empireName = GameUtils.GetEmpireName(notif.Data.EliminatedEmpireIndex, EmpireColor.Faction, context == Context.Immersive, false);
				string descriptionKey;
				string initiatorName;
				// A non-negative EliminationInitiator names the empire that caused the
				// elimination. Any negative value, such as -1, selects the key without an
				// initiator and only the eliminated empire's name.
				if (notif.Data.EliminationInitiator >= 0)
				{
					descriptionKey = "%EmpireHasBeenEliminatedNotificationDescriptionWithInitiator";
					initiatorName = GameUtils.GetEmpireName(notif.Data.EliminationInitiator, EmpireColor.Faction, context == Context.Immersive, false);
					return TextUtils.Localize(descriptionKey, empireName, initiatorName, false, false);
				}
				string key = "%EmpireHasBeenEliminatedNotificationDescriptionWithoutInitiator";
				return TextUtils.Localize(key, empireName, false);
			}

			internal IIntrusiveWindow GetEmpireHasBeenEliminatedImmersiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			internal UITexture GetEndGameImage(Notification<EndGameNotificationData> notif, Context context)
			{
				// The image size depends on the context: intrusive size for Immersive, background
				// size for everything else.
				StaticString notificationImageSize = (context == Context.Immersive) ? DataUtils.ImageSize.NotificationIntrusive : DataUtils.ImageSize.NotificationBackground;
				UIMapper causeMapper;
				// A mapper for the specific end-game cause is tried first. Its image is only used
				// if it is defined.
				if (DataUtils.EnumUIMappers.TryGetEnumUIMapper(notif.Data.EndGameCause, out causeMapper))
				{
					UITexture image = causeMapper.GetImage(notificationImageSize);
					if (image.IsDefined)
					{
						return image;
					}
				}
				// Falls back to the image of the general end-game notification mapper. If that
				// mapper is missing too, the result is UITexture.None.
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper(typeof(EndGameNotificationData));
				UITexture? fallbackImage;
				if (notificationUIMapper == null)
				{
					fallbackImage = null;
				}
				else
				{
					fallbackImage = notificationUIMapper.GetImage(notificationImageSize);
				}
				return fallbackImage ?? UITexture.None;
			}

			internal string GetEndGameDescription(Notification<EndGameNotificationData> notif, Context context)
			{
				// The text depends only on the end-game cause.
				return GameUtils.Notifications.GetEndGameNotificationDescription(notif.Data.EndGameCause);
			}

			internal IIntrusiveWindow GetEndGameImmersiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			internal string GetFinalEraDescription(Notification<FinalEraNotificationData> notif, Context c)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<FinalEraNotificationData>();
				// The empire name follows the same Immersive flag rule as the elimination
				// description.
				string empireName = GameUtils.GetEmpireName(notif.Data.EmpireIndex, EmpireColor.Faction, c == Context.Immersive, false);
				string description = DataUtils.GetDescription(notif.Data.EndGameDefinition);
				// The description takes two values: the empire's name and the description of the
				// end-game definition.
				return TextUtils.Localize(notificationUIMapper.Description, empireName, description, false, false);
			}

			internal IIntrusiveWindow GetFinalEraImmersiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			/// <summary>
			/// Uses the same cause-first image lookup as GetEndGameImage. Its fallback mapper is
			/// also the one registered for EndGameNotificationData.
			/// </summary>
			internal UITexture GetEndGameApproachingImage(Notification<EndGameApproachingNotificationData> notif, Context context)
			{
				StaticString notificationImageSize = (context == Context.Immersive) ? DataUtils.ImageSize.NotificationIntrusive : DataUtils.ImageSize.NotificationBackground;
				UIMapper causeMapper;
				if (DataUtils.EnumUIMappers.TryGetEnumUIMapper(notif.Data.EndGameCause, out causeMapper))
				{
					UITexture image = causeMapper.GetImage(notificationImageSize);
					if (image.IsDefined)
					{
						return image;
					}
				}
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper(typeof(EndGameNotificationData));
				UITexture? fallbackImage;
				if (notificationUIMapper == null)
				{
					fallbackImage = null;
				}
				else
				{
					fallbackImage = notificationUIMapper.GetImage(notificationImageSize);
				}
				return fallbackImage ?? UITexture.None;
			}

			internal string GetEndGameApproachingDescription(Notification<EndGameApproachingNotificationData> notif, Context context)
			{
				// Passes the cause, notification type, turns left, empire indexes and the
				// pollution end-game threshold, which is read from the pollution snapshot rather
				// than the notification.
				return GameUtils.Notifications.GetEndGameApproachingNotificationDescription(notif.Data.EndGameCause, notif.Data.NotificationType, notif.Data.TurnUntilEnd, Snapshots.PollutionSnapshot.PresentationData.EndGameTreshold, notif.Data.EmpireIndexes);
			}

			internal IIntrusiveWindow GetEndGameApproachingImmersiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			internal string GetEraStarUnlockedName(Notification<EraStarUnlockedNotificationData> notif, Context context)
			{
				UIMapper eraStarMapper = DataUtils.GetUIMapper(notif.Data.EraStarDefinitionName);
				// Uses the era star mapper's title, or the raw definition name when the mapper or
				// its title is null.
				return ((eraStarMapper != null) ? eraStarMapper.Title : null) ?? notif.Data.EraStarDefinitionName.ToString();
			}

			internal string GetEraStarUnlockedTitle(Notification<EraStarUnlockedNotificationData> notif, Context context)
			{
				UIMapper eraStarMapper = DataUtils.GetUIMapper(notif.Data.EraStarDefinitionName);
				string eraStarTitle = ((eraStarMapper != null) ? eraStarMapper.Title : null) ?? notif.Data.EraStarDefinitionName.ToString();
				UIMapper textMapper;
				// Era index 0 uses a separate prehistoric mapper named on NotificationsController.
				// Every other era uses the mapper registered for EraStarUnlockedNotificationData.
				// For example, EraIndex 0 takes its Title from the prehistoric mapper.
				if (notif.Data.EraIndex == 0)
				{
					textMapper = DataUtils.GetUIMapper(NotificationsController.eraStarUnlockedPrehistoricUiMapperName);
				}
				else
				{
					textMapper = DataUtils.GetNotificationUIMapper<EraStarUnlockedNotificationData>();
				}
				return TextUtils.Localize(textMapper.Title, eraStarTitle, false);
			}

			internal string GetEraStarUnlockedDescription(Notification<EraStarUnlockedNotificationData> notif, Context context)
			{
				// Mirrors the title getter, but reads Description from whichever mapper the era
				// index selects.
				UIMapper eraStarMapper = DataUtils.GetUIMapper(notif.Data.EraStarDefinitionName);
				string eraStarTitle = ((eraStarMapper != null) ? eraStarMapper.Title : null) ?? notif.Data.EraStarDefinitionName.ToString();
				UIMapper textMapper;
				if (notif.Data.EraIndex == 0)
				{
					textMapper = DataUtils.GetUIMapper(NotificationsController.eraStarUnlockedPrehistoricUiMapperName);
				}
				else
				{
					textMapper = DataUtils.GetNotificationUIMapper<EraStarUnlockedNotificationData>();
				}
				return TextUtils.Localize(textMapper.Description, eraStarTitle, false);
			}

			internal bool OnEraStarUnlockedClicked(Notification<EraStarUnlockedNotificationData> n, Context c)
			{
				EmpireScreen window = WindowsUtils.GetWindow<EmpireScreen>();
				// NextOpenMethod is set before ShowWindow, so the value is already in place when
				// the empire screen opens on the current faction.
				window.NextOpenMethod = EmpireScreen.OpenMethod.CurrentFaction;
				WindowsUtils.ShowWindow(window, false);
				return true;
			}

			internal IIntrusiveWindow GetFactionEvolutionImmersiveWindow()
			{
				return WindowsUtils.GetWindow<FactionEvolutionImmersiveWindow>();
			}

			internal string GetFactionEvolutionDescription(Notification<FactionEvolutionNotification> notif, Context context)
			{
				// Resolves the faction definition from its name, then localizes that definition's
				// title into the mapper's description.
				FactionDefinition factionDefinition = GameUtils.GetFactionDefinition(notif.Data.FactionDefinitionName);
				return TextUtils.Localize(DataUtils.GetNotificationUIMapper<FactionEvolutionNotification>().Description, DataUtils.GetLocalizedTitle(factionDefinition.Name), false);
			}

			internal bool OnFactionEvolutionClicked(Notification<FactionEvolutionNotification> n, Context c)
			{
				// Opens the empire screen on the current faction, the same way as the era star
				// click.
				EmpireScreen window = WindowsUtils.GetWindow<EmpireScreen>();
				window.NextOpenMethod = EmpireScreen.OpenMethod.CurrentFaction;
				WindowsUtils.ShowWindow(window, false);
				return true;
			}

			internal string GetFiredNuclearStrikeTitle(Notification<FiredNuclearStrikeNotificationData> notif, Context context)
			{
				// The title names the empire that fired the strike.
				string empireName = GameUtils.GetEmpireName(notif.Data.EmpireIndex, EmpireColor.Faction, false, false);
				return TextUtils.Localize(DataUtils.GetNotificationUIMapper<FiredNuclearStrikeNotificationData>().Title, empireName, false);
			}

			internal string GetFiredNuclearStrikeDescription(Notification<FiredNuclearStrikeNotificationData> notif, Context context)
			{
				// The description names the target empire first and the unit's title second, in
				// that order of values.
				string title = DataUtils.GetTitle(notif.Data.UnitDefinitionName);
				string empireName = GameUtils.GetEmpireName(notif.Data.TargetEmpireIndex, EmpireColor.Faction, false, false);
				return TextUtils.Localize(DataUtils.GetNotificationUIMapper<FiredNuclearStrikeNotificationData>().Description, empireName, title, false, false);
			}

			internal bool OnFiredNuclearStrikeClicked(Notification<FiredNuclearStrikeNotificationData> notif, Context context)
			{
				// Centers on the target tile, passing null as the second argument instead of the
				// explicit ratio used elsewhere.
				WorldPosition position = new WorldPosition(notif.Data.TargetTileIndex);
				PresentationCameraController.FocusCameraAt(position, null);
				return true;
			}

			internal IIntrusiveWindow GetFiredNuclearStrikeImmersiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			internal bool OnFirstArmyRespawnedClicked(Notification<FirstArmyRespawnedNotificationData> notif, Context context)
			{
				int armyIndex;
				// Looking up the army's index checks that the army exists in the current snapshot.
				// If it does not, the click returns false and neither the camera nor the cursor
				// changes.
				if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForArmy(notif.Data.ArmyGuid, out armyIndex))
				{
					return false;
				}
				Vector2 centerRatio = new Vector2(0.5f, 0.5f);
				WorldPosition position = new WorldPosition(notif.Data.TileIndex);
				PresentationCameraController.FocusCameraAt(position, centerRatio, 0.05f, 1f);
				// After the camera is focused on the army's tile, the cursor is switched to that
				// army.
				PresentationCursorController.ChangeToArmyCursor(notif.Data.ArmyGuid);
				return true;
			}

			internal IIntrusiveWindow GetFirstArmyRespawnedImmersiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			internal UITexture GetFirstNationalProjectFinishedImage(Notification<FirstNationalProjectFinishedNotificationData> notif, Context context)
			{
				// Every national-project getter takes its mapper from
				// FindFirstNationalProjectFinishedUIMapper, keyed by the project family. Image and
				// icon differ only in the size they request.
				NotificationUIMapper notificationUIMapper = NotificationsController.FindFirstNationalProjectFinishedUIMapper(notif.Data.Family);
				return notificationUIMapper.GetImage(DataUtils.ImageSize.NotificationBackground);
			}

			internal string GetFirstNationalProjectFinishedTitle(Notification<FirstNationalProjectFinishedNotificationData> notif, Context context)
			{
				NotificationUIMapper notificationUIMapper = NotificationsController.FindFirstNationalProjectFinishedUIMapper(notif.Data.Family);
				string familyTitle = DataUtils.GetLocalizedTitle(notif.Data.Family);
				return TextUtils.Localize(notificationUIMapper.Title, familyTitle, false);
			}

			internal string GetFirstNationalProjectFinishedDescription(Notification<FirstNationalProjectFinishedNotificationData> notif, Context context)
			{
				string descriptionKey = NotificationsController.FindFirstNationalProjectFinishedUIMapper(notif.Data.Family).Description;
				// When the family is the space race family and space race victory is active, a
				// variant key replaces the mapper's description. The two values passed stay the
				// same.
				if (notif.Data.Family == NotificationsController.spaceRaceFamilyName && notif.Data.IsSpaceRaceVictoryActive)
				{
					descriptionKey = NotificationsController.spaceRaceFirstAndVictoryDescriptionVariant;
				}
				string familyTitle = DataUtils.GetLocalizedTitle(notif.Data.Family);
				// The empire name follows the Immersive flag rule, and is passed before the family
				// title.
				string empireName = GameUtils.GetEmpireName(notif.Data.EmpireIndex, EmpireColor.Faction, context == Context.Immersive, false);
				return TextUtils.Localize(descriptionKey, empireName, familyTitle, false, false);
			}

			internal string GetFirstNationalProjectFinishedLongDescription(Notification<FirstNationalProjectFinishedNotificationData> notif, Context context)
			{
				NotificationUIMapper notificationUIMapper = NotificationsController.FindFirstNationalProjectFinishedUIMapper(notif.Data.Family);
				string familyTitle = DataUtils.GetLocalizedTitle(notif.Data.Family);
				string empireName = GameUtils.GetEmpireName(notif.Data.EmpireIndex, EmpireColor.Faction, context == Context.Immersive, false);
				// Same values and order as the short description, but uses the mapper's
				// LongDescription key.
				return TextUtils.Localize(notificationUIMapper.LongDescription, empireName, familyTitle, false, false);
			}

			internal UITexture GetFirstNationalProjectFinishedIcon(Notification<FirstNationalProjectFinishedNotificationData> notif, Context context)
			{
				NotificationUIMapper notificationUIMapper = NotificationsController.FindFirstNationalProjectFinishedUIMapper(notif.Data.Family);
				return notificationUIMapper.GetImage(DataUtils.ImageSize.NotificationIcon);
			}

			internal bool OnFirstNationalProjectFinishedClicked(Notification<FirstNationalProjectFinishedNotificationData> n, Context c)
			{
				// The camera goes to the position stored on the notification rather than one built
				// from a tile index.
				PresentationCameraController.FocusCameraAt(n.Data.ProjectPosition, null);
				return true;
			}

			internal IIntrusiveWindow GetFirstNationalProjectFinishedImmersiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			internal NarratorData GetFirstNuclearStrikeNarratorData(Notification<FirstNuclearStrikeNotificationData> notif, Context context)
			{
				// Only the narrator entry type is set. The notification's data is not read.
				return new NarratorData
				{
					EntryType = NarratorEntryType.NuclearStrike
				};
			}

			internal bool OnFirstNuclearStrikeClicked(Notification<FirstNuclearStrikeNotificationData> n, Context c)
			{
				// Focuses the camera on the strike's stored target position.
				PresentationCameraController.FocusCameraAt(n.Data.TargetPosition, null);
				return true;
			}

			internal IIntrusiveWindow GetFirstNuclearStrikeImmersiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			internal string GetForcedToSurrenderTitle(Notification<ForcedToSurrenderNotificationData> notif, Context context)
			{
				// The surrender title names the other empire.
				string title = GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Faction, false, false);
				return TextUtils.Localize(DataUtils.GetNotificationUIMapper<ForcedToSurrenderNotificationData>().Title, title, false);
			}

			/// <summary>
			/// Collects the surrender terms into the shared builder as one line each: an optional
			/// submission line, then each demand, each included territory, and an optional money
			/// line. The resulting block becomes the single value of the mapper's description.
			/// </summary>
			internal string GetForcedToSurrenderDescription(Notification<ForcedToSurrenderNotificationData> notif, Context context)
			{
				GameUtils.StringBuilder.Clear();
				if (notif.Data.SubmissionIncluded)
				{
					GameUtils.StringBuilder.AppendLine(TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelSubmissionVassalTitle", GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Faction, context == Context.Immersive, false), false));
				}
				// Demands and territories are walked by ref so their structs are read in place,
				// and DemandGain can be passed by ref as LocalizeDemandGainTitle expects.
				int demandCount = notif.Data.IncludedDemands.Length;
				for (int i = 0; i < demandCount; i++)
				{
					ref SurrenderDemandInfo demandInfo = ref notif.Data.IncludedDemands[i];
					GameUtils.StringBuilder.AppendLine(GameUtils.Diplomacy.LocalizeDemandGainTitle(demandInfo.DemandGainType, ref demandInfo.DemandGain, notif.Data.OtherEmpireIndex));
				}
				int territoryCount = notif.Data.SurrenderTerritories.Length;
				for (int j = 0; j < territoryCount; j++)
				{
					ref SurrenderTerritoryInfo surrenderTerritory = ref notif.Data.SurrenderTerritories[j];
					// Territories not marked Included are skipped.
					if (surrenderTerritory.Included)
					{
						// The territory index indexes the snapshot's territory table. Only the
						// territory's GUID is copied into a new DemandGain, so territories use the
						// same localizer as the other demands.
						ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[(int)surrenderTerritory.TerritoryIndex];
						DemandGain demandGain = new DemandGain
						{
							GainGuid = territoryInfo.GUID
						};
						GameUtils.StringBuilder.AppendLine(GameUtils.Diplomacy.LocalizeDemandGainTitle(DemandGainType.Territory, ref demandGain, notif.Data.OtherEmpireIndex));
					}
				}
				if (notif.Data.MoneyRetributionIncluded)
				{
					// The amount is the retribution count times the gain per retribution. For
					// example, 3 retributions of 50 give 150, which is formatted as a money cost.
					GameUtils.StringBuilder.AppendLine(TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelMoneyRetributionTitle", FormatUtils.FormatMoneyCost(notif.Data.NumberOfMoneyRetribution * notif.Data.MoneyGainPerRetribution, false), false));
				}
				// The builder is read without being cleared afterward. The Clear at the start of
				// this method keeps earlier content out of its own text.
				return TextUtils.Localize(DataUtils.GetNotificationUIMapper<ForcedToSurrenderNotificationData>().Description, GameUtils.StringBuilder.ToString(), false);
			}

			internal bool OnForcedToSurrenderClicked(Notification<ForcedToSurrenderNotificationData> notif, Context context)
			{
				// Switches the cursor to diplomacy with the other empire and no preselection.
				PresentationCursorController.ChangeToDiplomaticCursor(notif.Data.OtherEmpireIndex, null);
				return true;
			}

			internal bool OnGrievanceAvailableClicked(Notification<GrievanceAvailableNotificationData> n, Context c)
			{
				// The diplomatic cursor opens on the other empire with this grievance preselected.
				// The grievance owner is read from GetCurrentEmpireInfo rather than from the
				// snapshot's local empire.
				PresentationCursorController.ChangeToDiplomaticCursor(n.Data.OtherEmpireIndex, new DiplomaticGrievanceSelection
				{
					EmpireIndex = GameUtils.GetCurrentEmpireInfo().EmpireIndex,
					GrievanceIndex = n.Data.GrievanceIndex
				});
				WorldPosition position = new WorldPosition(n.Data.TileIndex);
				// The camera only moves when the grievance's tile gives a valid world position.
				// The cursor change happens either way, and the click always returns true.
				if (position.IsWorldPositionValid())
				{
					PresentationCameraController.FocusCameraAt(position, null);
				}
				return true;
			}
		}
	}
}
