/*
 * Supplies the per-notification callbacks for war, nuclear strike, city, civics, competitive deed,
 * culture and surrender notifications. These include title and description builders, narrator
 * data, image and window getters, click handlers and one focus check. Text builders look up the
 * NotificationUIMapper for the notification's data type, read names from the game or fame
 * snapshot's presentation data, and pass them as parameters to TextUtils localization. Click
 * handlers move the camera, switch the cursor mode or open a screen, then return true; some return
 * false first when a settlement, territory or position is absent. Settlements are found by GUID
 * through GetIndexForSettlement or through TryGetIndexForSettlement, and only the Try form has a
 * branch for a missing settlement.
 */
using System;
using Cyrotor;
using Cyrotor.Graphics.Settings;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.UContext;
using Cyrotor.UI.Windows;
using UnityEngine;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
	public partial class NotificationsController : INotificationsController
	{
		private sealed partial class NotificationCallbacks
		{
			/// <summary>
			/// War declarations are shown in the NotificationImmersiveWindow that WindowsUtils
			/// returns. The surrender and deed-won getters below return the same window type.
			/// </summary>
			internal IIntrusiveWindow GetWarDeclaredIntrusiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			/// <summary>
			/// Switches the cursor to diplomacy with the other empire instead of moving the camera,
			/// and returns true to report the click as handled.
			/// </summary>
			internal bool OnWarDeclaredClicked(Notification<WarDeclaredNotificationData> notif, NotificationContext context)
			{
				Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(notif.Data.OtherEmpireIndex);
				return true;
			}

			/// <summary>
			/// The only parameter of the mapper's Title text is the striking empire's name,
			/// formatted with EmpireColor.Owned.
			/// </summary>
			internal string GetCanceledNuclearStrikeTitle(Notification<CanceledNuclearStrikeNotificationData> notif, NotificationContext context)
			{
				string empireName = GameUtils.GetEmpireName(notif.Data.EmpireIndex, EmpireColor.Owned, false, false);
				return TextUtils.Localize(DataUtils.GetNotificationUIMapper<CanceledNuclearStrikeNotificationData>().Title, empireName, false);
			}

			/// <summary>
			/// The target tile is turned into its territory through the local empire's tile info,
			/// so the description names a territory rather than a tile. The territory name uses
			/// EmpireColor.Main.
			/// </summary>
			internal string GetCanceledNuclearStrikeDescription(Notification<CanceledNuclearStrikeNotificationData> notif, NotificationContext context)
			{
				int territoryIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[notif.Data.TargetTileIndex].TerritoryIndex;
				return TextUtils.Localize(DataUtils.GetNotificationUIMapper<CanceledNuclearStrikeNotificationData>().Description, GameUtils.GetTerritoryName(territoryIndex, EmpireColor.Main), false);
			}

			/// <summary>
			/// Focuses on the launch site rather than on the target tile that the description uses.
			/// </summary>
			internal bool OnCanceledNuclearStrikeClicked(Notification<CanceledNuclearStrikeNotificationData> notif, NotificationContext context)
			{
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(notif.Data.LaunchSitePosition);
				return true;
			}

			/// <summary>
			/// Turns the city GUID into a settlement slot and passes that settlement's entity name
			/// into the Title text. This uses GetIndexForSettlement, which has no branch for a
			/// missing city, unlike the stagnation and starvation title getters.
			/// </summary>
			internal string GetCityCrisisTitle(Notification<CityCrisisNotificationData> notif, NotificationContext context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CityCrisisNotificationData>();
				int indexForSettlement = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(notif.Data.CityGUID);
				SettlementInfo settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[indexForSettlement];
				return TextUtils.Localize(notificationUIMapper.Title, settlementInfo.EntityName.ToString(), false);
			}

			/// <summary>
			/// The returned description is the mapper's Description text alone, with no parameters.
			/// </summary>
			internal string GetCityCrisisDescription(Notification<CityCrisisNotificationData> notif, NotificationContext context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CityCrisisNotificationData>();
				int indexForSettlement = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(notif.Data.CityGUID);
				_ = Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[indexForSettlement];
				return TextUtils.Localize(notificationUIMapper.Description, false);
			}

			/// <summary>
			/// Focuses on the crisis tile taken from the notification data, with offset (0.5, 0.5)
			/// and the arguments 0.05 and 1. The city owner, stagnation, starvation and
			/// threat-of-starvation handlers repeat this same call.
			/// </summary>
			internal bool OnCityCrisisClicked(Notification<CityCrisisNotificationData> notif, NotificationContext context)
			{
				Vector2 centerOffset = new Vector2(0.5f, 0.5f);
				WorldPosition worldPosition = new WorldPosition(notif.Data.TileIndex);
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, centerOffset, 0.05f, 1f);
				return true;
			}

			/// <summary>
			/// The title names the liberating empire. The description below names the settlement
			/// and the empire that occupied it.
			/// </summary>
			internal string GetCityFreedByThirdPartyTitle(Notification<CityFreedByThirdPartyNotificationData> notif, NotificationContext context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CityFreedByThirdPartyNotificationData>();
				string empireName = GameUtils.GetEmpireName(notif.Data.LiberatingEmpireIndex, EmpireColor.Owned, false, false);
				return TextUtils.Localize(notificationUIMapper.Title, empireName, false);
			}

			internal string GetCityFreedByThirdPartyDescription(Notification<CityFreedByThirdPartyNotificationData> notif, NotificationContext context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CityFreedByThirdPartyNotificationData>();
				int indexForSettlement = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(notif.Data.SettlementGUID);
				SettlementInfo settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo[indexForSettlement];
				string paramA = settlementInfo.EntityName.ToString();
				string empireName = GameUtils.GetEmpireName(notif.Data.OccupyingEmpireIndex, EmpireColor.Owned, false, false);
				// The Description text is filled with the settlement's entity name first and the
				// occupying empire's name second.
				return TextUtils.Localize(notificationUIMapper.Description, paramA, empireName, false, false);
			}

			internal bool OnCityFreedByThirdPartyClicked(Notification<CityFreedByThirdPartyNotificationData> notif, NotificationContext context)
			{
				// A zero GUID is rejected before any lookup, and returning false marks the click
				// as not handled.
				if (notif.Data.SettlementGUID == SimulationEntityGUID.Zero)
				{
					return false;
				}
				int indexForSettlement = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(notif.Data.SettlementGUID);
				SettlementInfo settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[indexForSettlement];
				// Uses CenterCameraAt rather than FocusCameraAt, so no offset or extra arguments
				// are passed.
				Presentation.Presentation.PresentationCameraController.CenterCameraAt(new WorldPosition(settlementInfo.TileIndex));
				return true;
			}

			/// <summary>
			/// The Title parameters are the city's name followed by the name of the new owner's
			/// empire.
			/// </summary>
			internal string GetCityOwnerChangedTitle(Notification<CityOwnerChangedNotificationData> notif, NotificationContext context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CityOwnerChangedNotificationData>();
				int indexForSettlement = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(notif.Data.CityGUID);
				SettlementInfo settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[indexForSettlement];
				string empireName = GameUtils.GetEmpireName(notif.Data.NewEmpireIndex, EmpireColor.Owned, false, false);
				return TextUtils.Localize(notificationUIMapper.Title, settlementInfo.EntityName.ToString(), empireName, false, false);
			}

			/// <summary>
			/// Builds the position from the tile index carried in the notification data, without
			/// looking up the settlement.
			/// </summary>
			internal bool OnCityOwnerChangedClicked(Notification<CityOwnerChangedNotificationData> notif, NotificationContext context)
			{
				Vector2 centerOffset = new Vector2(0.5f, 0.5f);
				WorldPosition worldPosition = new WorldPosition(notif.Data.TileIndex);
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, centerOffset, 0.05f, 1f);
				return true;
			}

			internal string GetCityStagnationTitle(Notification<CityStagnationNotificationData> notif, NotificationContext context)
			{
				int index = -1;
				// When the settlement is no longer in the presentation data, the Try lookup fails
				// and the title becomes an empty string. The initial -1 is overwritten by the out
				// parameter either way.
				if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(notif.Data.SettlementGUID, out index))
				{
					return string.Empty;
				}
				SettlementInfo settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo[index];
				// The title is only the settlement's name, without any mapper text.
				return settlementInfo.EntityName.ToString();
			}

			internal bool OnCityStagnationClicked(Notification<CityStagnationNotificationData> notif, NotificationContext context)
			{
				int settlementIndex = -1;
				// If the settlement cannot be found, the method returns false and the camera does
				// not move.
				if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(notif.Data.SettlementGUID, out settlementIndex))
				{
					return false;
				}
				Vector2 centerOffset = new Vector2(0.5f, 0.5f);
				// The tile comes from the settlement's current entry in the snapshot, not from the
				// notification data.
				WorldPosition worldPosition = new WorldPosition(Snapshots.GameSnapshot.PresentationData.SettlementInfo[settlementIndex].TileIndex);
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, centerOffset, 0.05f, 1f);
				return true;
			}

			/// <summary>
			/// Uses the same lookup-or-empty pattern as the stagnation title.
			/// </summary>
			internal string GetCityStarvationTitle(Notification<CityStarvationNotificationData> notif, NotificationContext context)
			{
				int index = -1;
				if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(notif.Data.SettlementGUID, out index))
				{
					return string.Empty;
				}
				SettlementInfo settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo[index];
				return settlementInfo.EntityName.ToString();
			}

			/// <summary>
			/// Here the index comes from GetIndexForSettlement with no Try guard, unlike the title
			/// and the click handler for this notification. The settlement name is the single
			/// Description parameter.
			/// </summary>
			internal string GetCityStarvationDescription(Notification<CityStarvationNotificationData> notif, NotificationContext context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CityStarvationNotificationData>();
				int indexForSettlement = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(notif.Data.SettlementGUID);
				SettlementInfo settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo[indexForSettlement];
				string paramA = settlementInfo.EntityName.ToString();
				return TextUtils.Localize(notificationUIMapper.Description, paramA, false);
			}

			internal bool OnCityStarvationClicked(Notification<CityStarvationNotificationData> notif, NotificationContext context)
			{
				int settlementIndex = -1;
				if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(notif.Data.SettlementGUID, out settlementIndex))
				{
					return false;
				}
				Vector2 centerOffset = new Vector2(0.5f, 0.5f);
				WorldPosition worldPosition = new WorldPosition(Snapshots.GameSnapshot.PresentationData.SettlementInfo[settlementIndex].TileIndex);
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, centerOffset, 0.05f, 1f);
				return true;
			}

			/// <summary>
			/// Gives starvation a Threat narrator entry and leaves Name unset.
			/// </summary>
			internal NarratorData GetCityStarvationNarratorData(Notification<CityStarvationNotificationData> n, NotificationContext c)
			{
				return new NarratorData
				{
					EntryType = NarratorEntryType.Threat
				};
			}

			/// <summary>
			/// Returns only the settlement's name, or an empty string when the settlement is not
			/// found.
			/// </summary>
			internal string GetCityThreatOfStarvationTitle(Notification<CityThreatOfStarvationNotificationData> notif, NotificationContext context)
			{
				int index = -1;
				if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(notif.Data.SettlementGUID, out index))
				{
					return string.Empty;
				}
				SettlementInfo settlementInfo = Snapshots.GameSnapshot.PresentationData.SettlementInfo[index];
				return settlementInfo.EntityName.ToString();
			}

			/// <summary>
			/// Applies the same guarded focus as the stagnation and starvation handlers.
			/// </summary>
			internal bool OnCityThreatOfStarvationClicked(Notification<CityThreatOfStarvationNotificationData> notif, NotificationContext context)
			{
				int settlementIndex = -1;
				if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(notif.Data.SettlementGUID, out settlementIndex))
				{
					return false;
				}
				Vector2 centerOffset = new Vector2(0.5f, 0.5f);
				WorldPosition worldPosition = new WorldPosition(Snapshots.GameSnapshot.PresentationData.SettlementInfo[settlementIndex].TileIndex);
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(worldPosition, centerOffset, 0.05f, 1f);
				return true;
			}

			/// <summary>
			/// Both civics notifications open CivicsScreen through ShowWindow with false, and
			/// neither reads the notification data.
			/// </summary>
			internal bool OnCivicsForcedClicked(Notification<CivicsForcedNotificationData> n, NotificationContext c)
			{
				WindowsUtils.ShowWindow<CivicsScreen>(false);
				return true;
			}

			/// <summary>
			/// Gain is cast to float so it fits the numeric parameter of Localize.
			/// </summary>
			internal string GetCivicsPointGainDescription(Notification<CivicsPointGainNotificationData> notif, NotificationContext context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CivicsPointGainNotificationData>();
				return TextUtils.Localize(notificationUIMapper.Description, (float)notif.Data.Gain, false);
			}

			internal bool OnCivicsPointGainClicked(Notification<CivicsPointGainNotificationData> n, NotificationContext c)
			{
				WindowsUtils.ShowWindow<CivicsScreen>(false);
				return true;
			}

			internal string GetCompetitiveDeedLockedDescription(Notification<CompetitiveDeedLockedNotificationData> n, NotificationContext c)
			{
				// Takes the deed entry by reference from the fame snapshot's competitive deed
				// array, indexed by CompetitiveDeedIndex.
				ref CompetitiveDeedInfo deedInfo = ref Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Data[n.Data.CompetitiveDeedIndex];
				string deedTitle = GameUtils.CompetitiveDeeds.LocalizeTitle(ref deedInfo, true);
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CompetitiveDeedLockedNotificationData>();
				// If no mapper exists, an error string naming the data type and the deed title is
				// returned. This happens before Description is read from the null mapper.
				if (notificationUIMapper == null)
				{
					return TextUtils.ErrorText("Missing NotificationUIMapper '" + "CompetitiveDeedLockedNotificationData" + "' (" + deedTitle + ")");
				}
				// Builder-style localization with a single parameter, the localized deed title.
				return TextUtils.StartLocalize(notificationUIMapper.Description, 1).AddParam(deedTitle, true).Translate(null);
			}

			/// <summary>
			/// The narrator entry is a Msg named after the deed's definition name.
			/// </summary>
			internal NarratorData GetCompetitiveDeedLockedNarratorData(Notification<CompetitiveDeedLockedNotificationData> n, NotificationContext c)
			{
				return new NarratorData
				{
					Name = Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo[n.Data.CompetitiveDeedIndex].CompetitiveDeedDefinitionName,
					EntryType = NarratorEntryType.Msg
				};
			}

			/// <summary>
			/// The open method is set to CompetitiveDeeds and the deed to focus is passed to the
			/// panel on the window instance, and that same instance is then handed to ShowWindow.
			/// </summary>
			internal bool OnCompetitiveDeedLockedClicked(Notification<CompetitiveDeedLockedNotificationData> n, NotificationContext c)
			{
				EmpireScreen window = WindowsUtils.GetWindow<EmpireScreen>();
				window.NextOpenMethod = EmpireScreen.OpenMethod.CompetitiveDeeds;
				window.CompetitiveDeedsPanel.SetNextFocusedCompetitiveDeedIndex(n.Data.CompetitiveDeedIndex);
				WindowsUtils.ShowWindow(window, false);
				return true;
			}

			/// <summary>
			/// The Description parameters are the territory name with EmpireColor.Main, then the
			/// empire name with EmpireColor.Owned.
			/// </summary>
			internal string GetCulturalConversionEndedDescription(Notification<CulturalConversionEndedNotificationData> notif, NotificationContext c)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CulturalConversionEndedNotificationData>();
				string territoryName = GameUtils.GetTerritoryName(notif.Data.TerritoryIndex, EmpireColor.Main);
				string empireName = GameUtils.GetEmpireName(notif.Data.EmpireIndex, EmpireColor.Owned, false, false);
				return TextUtils.Localize(notificationUIMapper.Description, territoryName, empireName, false, false);
			}

			internal bool OnCulturalConversionEndedClicked(Notification<CulturalConversionEndedNotificationData> notif, NotificationContext c)
			{
				// A negative territory index skips the lookup and returns false. Otherwise the
				// administrative district tile is wrapped as a WorldPosition, and only a position
				// other than WorldPosition.Invalid moves the camera and returns true.
				if (notif.Data.TerritoryIndex >= 0)
				{
					WorldPosition administrativeDistrictTileIndex = new WorldPosition(Snapshots.GameSnapshot.PresentationData.TerritoryInfo[notif.Data.TerritoryIndex].AdministrativeDistrictTileIndex);
					if (administrativeDistrictTileIndex != WorldPosition.Invalid)
					{
						Presentation.Presentation.PresentationCameraController.CenterCameraAt(administrativeDistrictTileIndex);
						return true;
					}
				}
				return false;
			}

			internal IIntrusiveWindow GetYouCanForceASurrenderIntrusiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			/// <summary>
			/// The title takes no parameters.
			/// </summary>
			internal string GetYouCanForceASurrenderTitle(Notification<YouCanForceASurrenderNotificationData> notif, NotificationContext context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<YouCanForceASurrenderNotificationData>();
				return TextUtils.Localize(notificationUIMapper.Title, false);
			}

			internal string GetYouCanForceASurrenderDescription(Notification<YouCanForceASurrenderNotificationData> notif, NotificationContext context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<YouCanForceASurrenderNotificationData>();
				// The third GetEmpireName argument is true only when the context is
				// NotificationContext.Immersive. Every other GetEmpireName call in this file
				// passes false there.
				string empireName = GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Owned, context == NotificationContext.Immersive, false);
				return TextUtils.Localize(notificationUIMapper.Description, empireName, false);
			}

			/// <summary>
			/// Switches to the diplomatic cursor for the other empire, the same way the
			/// war-declared handler does.
			/// </summary>
			internal bool OnYouCanForceASurrenderClicked(Notification<YouCanForceASurrenderNotificationData> notif, NotificationContext context)
			{
				Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(notif.Data.OtherEmpireIndex);
				return true;
			}

			internal IIntrusiveWindow GetCompetitiveDeedWonByYouIntrusiveWindow()
			{
				return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			/// <summary>
			/// The narrator entry is a Success named after the deed definition. Unlike the title,
			/// description and image getters, this method does not test for a negative index.
			/// </summary>
			internal NarratorData GetCompetitiveDeedWonByYouNarratorData(Notification<CompetitiveDeedWonByYouNotificationData> n, NotificationContext c)
			{
				return new NarratorData
				{
					Name = Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo[n.Data.CompetitiveDeedIndex].CompetitiveDeedDefinitionName,
					EntryType = NarratorEntryType.Success
				};
			}

			internal string GetCompetitiveDeedWonByYouTitle(Notification<CompetitiveDeedWonByYouNotificationData> notif, NotificationContext context)
			{
				// A negative deed index logs a warning and returns an empty title instead of
				// indexing the array.
				if (notif.Data.CompetitiveDeedIndex < 0)
				{
					Diagnostics.LogWarning("Invalid Deed index?");
					return string.Empty;
				}
				ref CompetitiveDeedInfo deedInfo = ref Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Data[notif.Data.CompetitiveDeedIndex];
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CompetitiveDeedWonByYouNotificationData>();
				// With a mapper, the title is the mapper's parameterless Title. Without one, it is
				// error text built from the deed's definition name.
				return notificationUIMapper != null ? TextUtils.Localize(notificationUIMapper.Title, false) : TextUtils.ErrorText(deedInfo.DeedDefinitionName.ToString());
			}

			internal string GetCompetitiveDeedWonByYouDescription(Notification<CompetitiveDeedWonByYouNotificationData> notif, NotificationContext context)
			{
				if (notif.Data.CompetitiveDeedIndex < 0)
				{
					Diagnostics.LogWarning("Invalid Deed index?");
					return string.Empty;
				}
				ref CompetitiveDeedInfo deedInfo = ref Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Data[notif.Data.CompetitiveDeedIndex];
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CompetitiveDeedWonByYouNotificationData>();
				// The text is built in the shared GameUtils.StringBuilder, which is cleared first
				// so earlier content is not carried over. The mapper description is added as its
				// own line, then LocalizeDescription appends the deed's description, and ToString
				// copies the result out.
				GameUtils.StringBuilder.Clear();
				GameUtils.StringBuilder.AppendLine(TextUtils.Localize(notificationUIMapper.Description, false));
				GameUtils.CompetitiveDeeds.LocalizeDescription(ref deedInfo, true, GameUtils.StringBuilder);
				return GameUtils.StringBuilder.ToString();
			}

			internal UITexture GetCompetitiveDeedWonByYouImage(Notification<CompetitiveDeedWonByYouNotificationData> notif, NotificationContext context)
			{
				if (notif.Data.CompetitiveDeedIndex < 0)
				{
					Diagnostics.LogWarning("Invalid Deed index?");
					return UITexture.None;
				}
				ref CompetitiveDeedInfo deedInfo = ref Snapshots.FameSnapshot.PresentationData.CompetitiveDeedInfo.Data[notif.Data.CompetitiveDeedIndex];
				// A natural wonder deed shows that wonder's image at tooltip size, found through
				// the deed's ElementIndex in the natural wonder info. Any other deed falls back to
				// the mapper's notification background image, or UITexture.None when there is no
				// mapper.
				if (deedInfo.Type == CompetitiveDeedInfo.DeedType.NaturalWonder)
				{
					ref NaturalWonderInfo naturalWonderInfo = ref Snapshots.GameSnapshot.PresentationData.NaturalWonderInfo.Data[deedInfo.ElementIndex];
					return DataUtils.GetImage(naturalWonderInfo.NaturalWonderDefinitionName, Helpers.DataUtils.ImageSize.Tooltip);
				}
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CompetitiveDeedWonByYouNotificationData>();
				if (notificationUIMapper == null)
				{
					return UITexture.None;
				}
				return notificationUIMapper.GetImage(Helpers.DataUtils.ImageSize.NotificationBackground);
			}

			/// <summary>
			/// Focus is possible only when the notification carries a position other than
			/// WorldPosition.Invalid, which is the same test the click handler uses to decide
			/// whether to move the camera.
			/// </summary>
			internal bool CanFocusCompetitiveDeedWonByYou(Notification<CompetitiveDeedWonByYouNotificationData> notif, NotificationContext context)
			{
				return notif.Data.WorldPosition != WorldPosition.Invalid;
			}

			internal bool OnCompetitiveDeedWonByYouClicked(Notification<CompetitiveDeedWonByYouNotificationData> notif, NotificationContext context)
			{
				// First picks a cursor from FocusMode. Society switches to the society cursor only
				// if culture propagation is enabled, and Religion switches to the religion cursor
				// only if religion propagation is enabled. None or any other mode leaves the
				// cursor unchanged. A cursor change by itself does not make the click count as
				// handled.
				if (notif.Data.FocusMode != DeedTrigger.FocusModeType.None)
				{
					DeedTrigger.FocusModeType focusMode = notif.Data.FocusMode;
					if (focusMode != DeedTrigger.FocusModeType.Society)
					{
						if (focusMode == DeedTrigger.FocusModeType.Religion)
						{
							if (ScenarioUtils.IsReligionPropagationEnabled)
							{
								Presentation.Presentation.PresentationCursorController.ChangeToReligionCursor();
							}
						}
					}
					else if (ScenarioUtils.IsCulturePropagationEnabled)
					{
						Presentation.Presentation.PresentationCursorController.ChangeToSocietyCursor();
					}
				}
				// With a valid position, Tile focus calls FocusCameraAt with offset (0.5, 0.5) and
				// 0.6 where the city handlers pass 0.05, and any other focus type centers the
				// camera instead. Without a valid position the method returns false, even if the
				// cursor was already changed above.
				if (notif.Data.WorldPosition != WorldPosition.Invalid)
				{
					if (notif.Data.Focus == DeedTrigger.FocusType.Tile)
					{
						Presentation.Presentation.PresentationCameraController.FocusCameraAt(notif.Data.WorldPosition, new Vector2(0.5f, 0.5f), 0.6f, 1f);
						return true;
					}
					Presentation.Presentation.PresentationCameraController.CenterCameraAt(notif.Data.WorldPosition);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Three parameters fill the text in order: territory name, contestant's empire name,
			/// and the turn count converted from short to float.
			/// </summary>
			internal string GetCultureConversionStartedDescription(Notification<CultureConversionStartedNotificationData> notif, NotificationContext context)
			{
				NotificationUIMapper notificationUIMapper = DataUtils.GetNotificationUIMapper<CultureConversionStartedNotificationData>();
				string empireName = GameUtils.GetEmpireName(notif.Data.ContestantIndex, EmpireColor.Owned, false, false);
				string territoryName = GameUtils.GetTerritoryName(notif.Data.TerritoryIndex, EmpireColor.Main);
				short numberOfTurnBeforeConversion = notif.Data.NumberOfTurnBeforeConversion;
				return TextUtils.Localize(notificationUIMapper.Description, territoryName, empireName, (float)numberOfTurnBeforeConversion, false, false, false);
			}

			/// <summary>
			/// Centers on the territory's visual center and then switches to the society cursor
			/// without the IsCulturePropagationEnabled check that the deed handler makes.
			/// </summary>
			internal bool OnCultureConversionStartedClicked(Notification<CultureConversionStartedNotificationData> notif, NotificationContext context)
			{
				WorldPosition visualCenter = Snapshots.GameSnapshot.PresentationData.TerritoryInfo[notif.Data.TerritoryIndex].VisualCenter;
				Presentation.Presentation.PresentationCameraController.CenterCameraAt(visualCenter);
				Presentation.Presentation.PresentationCursorController.ChangeToSocietyCursor();
				return true;
			}

			/// <summary>
			/// Centers directly on the WorldPosition stored in the notification data and reports
			/// the click as handled.
			/// </summary>
			internal bool OnCulturalOsmosisEventTriggeredClicked(Notification<CulturalOsmosisEventTriggeredNotificationData> notif, NotificationContext context)
			{
				Presentation.Presentation.PresentationCameraController.CenterCameraAt(notif.Data.WorldPosition);
				return true;
			}
		}
	}
}
