/*
 * Builds the text, images, narrator entries and click reactions for several notification kinds,
 * among them stolen population, nuclear strike warnings, ransacks, religious conversion,
 * revolutions, technologies, tenets, trade and trade roads, empire elimination and fame
 * challenges. Each text builder reads indices or names from the shared
 * GameSnapshot.PresentationData at call time and fills the notification type's UIMapper template
 * through Utils.TextUtils. Click handlers move the presentation camera, switch the cursor mode or
 * open a window, and return false only in the guarded cases where they have nothing to act on. The
 * methods keep no state of their own, so none depends on another having been called first.
 */
using System.ComponentModel;
using Cyrotor;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Overlay;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.StateShare;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using UnityEngine;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;

namespace Cyrotor.Mercury.UI
{
	public partial class NotificationsController : INotificationsController
	{
		private sealed partial class NotificationCallbacks
		{
			/// <summary>
			/// Title names the empire that stole the population: the stealing settlement's GUID is
			/// turned into a settlement index, that index selects the settlement's EmpireIndex, and
			/// that index gives the colored empire name.
			/// </summary>
			internal string GetPopulationStolenTitle(Notification<PopulationStolenNotificationData> notif, NotificationContext context)
			{
				int settlementIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(notif.Data.StealingSettlement);
				int empireIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex].EmpireIndex;
				string empireName = Utils.GameUtils.GetEmpireName(empireIndex, global::Cyrotor.Mercury.UI.EmpireColor.PrimaryAlt);
				return Utils.TextUtils.Localize(Utils.DataUtils.GetNotificationUIMapper<PopulationStolenNotificationData>().Title, empireName);
			}

			internal string GetPopulationStolenDescription(Notification<PopulationStolenNotificationData> notif, NotificationContext context)
			{
				// Both settlements are resolved the same way, GUID to index to SettlementInfo
				// entry, with the victim read first.
				int victimSettlementIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(notif.Data.VictimSettlement);
				ref readonly SettlementInfo settlementInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo[victimSettlementIndex];
				string victimSettlementName = settlementInfo.EntityName.ToString();
				int stealingSettlementIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(notif.Data.StealingSettlement);
				string stealingSettlementName = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[stealingSettlementIndex].EntityName.ToString();
				// The template receives three arguments in a fixed order: the stolen amount, the
				// victim's name, then the stealer's name, so the placeholders in the Description
				// key must follow that order.
				return Utils.TextUtils.Localize(Utils.DataUtils.GetNotificationUIMapper<PopulationStolenNotificationData>().Description, notif.Data.PopulationStolen, victimSettlementName, stealingSettlementName);
			}

			/// <summary>
			/// Clicking shows the victim settlement, not the stealer, by focusing the camera on the
			/// victim's tile index.
			/// </summary>
			internal bool OnPopulationStolenClicked(Notification<PopulationStolenNotificationData> notif, NotificationContext context)
			{
				int victimSettlementIndex = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(notif.Data.VictimSettlement);
				int tile = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SettlementInfo[victimSettlementIndex].TileIndex;
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(new WorldPosition(tile));
				return true;
			}

			/// <summary>
			/// Title names the empire that is preparing the strike, taken directly from EmpireIndex
			/// with no settlement lookup.
			/// </summary>
			internal string GetPreparingNuclearStrikeTitle(Notification<PreparingNuclearStrikeNotificationData> notif, NotificationContext context)
			{
				string empireName = Utils.GameUtils.GetEmpireName(notif.Data.EmpireIndex, global::Cyrotor.Mercury.UI.EmpireColor.PrimaryAlt);
				return Utils.TextUtils.Localize(Utils.DataUtils.GetNotificationUIMapper<PreparingNuclearStrikeNotificationData>().Title, empireName);
			}

			/// <summary>
			/// Description takes the target empire's name first and the title of the unit
			/// definition second.
			/// </summary>
			internal string GetPreparingNuclearStrikeDescription(Notification<PreparingNuclearStrikeNotificationData> notif, NotificationContext context)
			{
				string targetEmpireName = Utils.GameUtils.GetEmpireName(notif.Data.TargetEmpireIndex, global::Cyrotor.Mercury.UI.EmpireColor.PrimaryAlt);
				string unitTitle = Utils.DataUtils.GetTitle(notif.Data.UnitDefinitionName);
				return Utils.TextUtils.Localize(Utils.DataUtils.GetNotificationUIMapper<PreparingNuclearStrikeNotificationData>().Description, targetEmpireName, unitTitle);
			}

			/// <summary>
			/// Always returns true after focusing on the targeted tile.
			/// </summary>
			internal bool OnPreparingNuclearStrikeClicked(Notification<PreparingNuclearStrikeNotificationData> notif, NotificationContext context)
			{
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(new WorldPosition(notif.Data.TargetTileIndex));
				return true;
			}

			/// <summary>
			/// Uses the two-argument FocusCameraAt, passing (0.5, 0.5), half way along each screen
			/// axis, and no zoom value.
			/// </summary>
			internal bool OnRansackedClicked(Notification<RansackedNotificationData> notif, NotificationContext context)
			{
				Vector2 screenCenter = new Vector2(0.5f, 0.5f);
				WorldPosition position = new WorldPosition(notif.Data.TileIndex);
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(position, screenCenter);
				return true;
			}

			/// <summary>
			/// Unlike OnRansackedClicked, this passes the camera's current ZoomRatio back into
			/// FocusCameraAt, so the zoom requested is the one the camera already has.
			/// </summary>
			internal bool OnRansackSuccessfulByYouClicked(Notification<RansackSuccessfulByYouNotificationData> notif, NotificationContext context)
			{
				Vector2 screenCenter = new Vector2(0.5f, 0.5f);
				WorldPosition position = new WorldPosition(notif.Data.TileIndex);
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(position, screenCenter, Presentation.Presentation.PresentationCameraController.ZoomRatio);
				return true;
			}

			/// <summary>
			/// Both arguments are ignored; every ransack made by the local empire yields the same
			/// City narrator entry.
			/// </summary>
			internal NarratorData GetRansackSuccessfulByYouNarratorData(Notification<RansackSuccessfulByYouNotificationData> n, NotificationContext c)
			{
				return new NarratorData
				{
					EntryType = NarratorEntryType.City
				};
			}

			/// <summary>
			/// Same focus as OnRansackSuccessfulByYouClicked, applied to the tile where the local
			/// empire was ransacked.
			/// </summary>
			internal bool OnRansackSuccessfulOnYouClicked(Notification<RansackSuccessfulOnYouNotificationData> notif, NotificationContext context)
			{
				Vector2 screenCenter = new Vector2(0.5f, 0.5f);
				WorldPosition position = new WorldPosition(notif.Data.TileIndex);
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(position, screenCenter, Presentation.Presentation.PresentationCameraController.ZoomRatio);
				return true;
			}

			/// <summary>
			/// The template takes the territory name, the religion name and the conversion time,
			/// both of the last two turned into text with ToString.
			/// </summary>
			internal string GetReligiousConversionStartedDescription(Notification<ReligiousConversionStartedNotificationData> notif, NotificationContext context)
			{
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<ReligiousConversionStartedNotificationData>();
				string territoryName = Utils.GameUtils.GetTerritoryName(notif.Data.TerritoryIndex);
				return Utils.TextUtils.Localize(notificationUIMapper.Description, territoryName, notif.Data.ReligionName.ToString(), notif.Data.ConversionTime.ToString());
			}

			/// <summary>
			/// A negative TerritoryIndex means there is no territory to show, so the handler
			/// returns false before it indexes TerritoryInfo.
			/// </summary>
			internal bool OnReligiousConversionStartedClicked(Notification<ReligiousConversionStartedNotificationData> notif, NotificationContext context)
			{
				if (notif.Data.TerritoryIndex < 0)
				{
					return false;
				}
				WorldPosition position = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.TerritoryInfo[notif.Data.TerritoryIndex].VisualCenter;
				// The cursor switches to the religion mode first, and then the camera centers on
				// the territory's VisualCenter.
				Presentation.Presentation.PresentationCursorController.ChangeToReligionCursor();
				Presentation.Presentation.PresentationCameraController.CenterCameraAt(position);
				return true;
			}

			/// <summary>
			/// Title carries only the name of the territory whose conversion ended.
			/// </summary>
			internal string GetReligiousConversionEndedTitle(Notification<ReligiousConversionEndedNotificationData> notif, NotificationContext context)
			{
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<ReligiousConversionEndedNotificationData>();
				return Utils.TextUtils.Localize(notificationUIMapper.Title, Utils.GameUtils.GetTerritoryName(notif.Data.TerritoryIndex));
			}

			/// <summary>
			/// Description adds the religion name after the territory name.
			/// </summary>
			internal string GetReligiousConversionEndedDescription(Notification<ReligiousConversionEndedNotificationData> notif, NotificationContext context)
			{
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<ReligiousConversionEndedNotificationData>();
				return Utils.TextUtils.Localize(notificationUIMapper.Description, Utils.GameUtils.GetTerritoryName(notif.Data.TerritoryIndex), notif.Data.ReligionName.ToString());
			}

			/// <summary>
			/// Same guard and the same cursor and camera steps as
			/// OnReligiousConversionStartedClicked.
			/// </summary>
			internal bool OnReligiousConversionEndedClicked(Notification<ReligiousConversionEndedNotificationData> notif, NotificationContext context)
			{
				if (notif.Data.TerritoryIndex < 0)
				{
					return false;
				}
				WorldPosition position = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.TerritoryInfo[notif.Data.TerritoryIndex].VisualCenter;
				Presentation.Presentation.PresentationCursorController.ChangeToReligionCursor();
				Presentation.Presentation.PresentationCameraController.CenterCameraAt(position);
				return true;
			}

			/// <summary>
			/// The army in the notification may no longer exist; TryGetIndexForArmy then fails and
			/// the handler returns false without moving anything.
			/// </summary>
			internal bool OnRentLastTurnClicked(Notification<RentLastTurnNotificationData> notif, NotificationContext context)
			{
				if (Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.TryGetIndexForArmy(notif.Data.ArmyGUID, out var armyIndex))
				{
					Vector2 screenCenter = new Vector2(0.5f, 0.5f);
					// The same ArmyInfo entry supplies both the tile to focus on and the entity
					// GUID that the army cursor selects.
					WorldPosition position = new WorldPosition(Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.ArmyInfo[armyIndex].TileIndex);
					Presentation.Presentation.PresentationCameraController.FocusCameraAt(position, screenCenter);
					Presentation.Presentation.PresentationCursorController.ChangeToArmyCursor(Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.ArmyInfo[armyIndex].SimulationEntityGUID);
					return true;
				}
				return false;
			}

			/// <summary>
			/// Takes no notification, so every revolution-finished notification uses the shared
			/// RevolutionImmersiveWindow instance.
			/// </summary>
			internal IIntrusiveWindow GetRevolutionFinishedIntrusiveWindow()
			{
				return Helpers.WindowsUtils.GetWindow<RevolutionImmersiveWindow>();
			}

			/// <summary>
			/// Opens the civics screen with instant set and ignores the notification's data.
			/// </summary>
			internal bool OnRevolutionFinishedClicked(Notification<RevolutionFinishedNotificationData> n, NotificationContext c)
			{
				Helpers.WindowsUtils.ShowWindow<CivicsScreen>(instant: true);
				return true;
			}

			/// <summary>
			/// Returns the same RevolutionImmersiveWindow as the revolution-finished getter.
			/// </summary>
			internal IIntrusiveWindow GetRevolutionHappeningIntrusiveWindow()
			{
				return Helpers.WindowsUtils.GetWindow<RevolutionImmersiveWindow>();
			}

			/// <summary>
			/// The narrator entry has only a type; no name is attached.
			/// </summary>
			internal NarratorData GetRevolutionHappeningNarratorData(Notification<RevolutionHappeningNotificationData> notif, NotificationContext context)
			{
				return new NarratorData
				{
					EntryType = NarratorEntryType.Revolution_Happening
				};
			}

			/// <summary>
			/// Switches to the society cursor with no camera move and always returns true.
			/// </summary>
			internal bool OnRevolutionHappeningClicked(Notification<RevolutionHappeningNotificationData> n, NotificationContext c)
			{
				Presentation.Presentation.PresentationCursorController.ChangeToSocietyCursor();
				return true;
			}

			/// <summary>
			/// The society state is requested from the control banner first; after that the
			/// banner's society popup makes its next-revolution gauge blink.
			/// </summary>
			internal bool OnRevolutionIsComingClicked(Notification<RevolutionIsComingNotificationData> n, NotificationContext c)
			{
				Helpers.WindowsUtils.GetWindow<ControlBanner>().RequestSocietyState();
				Helpers.WindowsUtils.GetWindow<ControlBannerSocietyPopup>().AnimateNextRevolutionGaugeBlink();
				return true;
			}

			/// <summary>
			/// Completed technologies share the generic NotificationImmersiveWindow rather than a
			/// window of their own.
			/// </summary>
			internal IIntrusiveWindow GetTechnologyCompletedIntrusiveWindow()
			{
				return Helpers.WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			/// <summary>
			/// The narrator entry carries the technology definition name so the entry can refer to
			/// the specific technology.
			/// </summary>
			internal NarratorData GetTechnologyCompletedNarratorData(Notification<TechnologyCompletedNotificationData> notif, NotificationContext context)
			{
				return new NarratorData
				{
					EntryType = NarratorEntryType.Technology,
					Name = notif.Data.TechnologyDefinitionName
				};
			}

			/// <summary>
			/// The localized technology title is looked up before the mapper is checked; when the
			/// mapper is null, error text naming the technology is returned in place of the
			/// localized title.
			/// </summary>
			internal string GetTechnologyCompletedTitle(Notification<TechnologyCompletedNotificationData> n, NotificationContext c)
			{
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<TechnologyCompletedNotificationData>();
				string localizedTitle = Utils.DataUtils.GetLocalizedTitle(n.Data.TechnologyDefinitionName);
				if (!(notificationUIMapper != null))
				{
					return Utils.TextUtils.ErrorText($"Missing NotificationUIMapper TechnologyCompletedNotificationData ({n.Data.TechnologyDefinitionName}");
				}
				return Utils.TextUtils.Localize(notificationUIMapper.Title, localizedTitle);
			}

			/// <summary>
			/// The long description is the technology's own localized description, not a
			/// notification template, so no UIMapper is involved.
			/// </summary>
			internal string GetTechnologyCompletedLongDescription(Notification<TechnologyCompletedNotificationData> n, NotificationContext c)
			{
				return Utils.DataUtils.GetLocalizedDescription(n.Data.TechnologyDefinitionName);
			}

			/// <summary>
			/// Picks the technology's image at the size kept for the technology popup background.
			/// </summary>
			internal Cyrotor.UI.UITexture GetTechnologyCompletedImage(Notification<TechnologyCompletedNotificationData> n, NotificationContext c)
			{
				return Utils.DataUtils.GetImage(n.Data.TechnologyDefinitionName, DataUtils.ImageSize.TechnologyPopupBackground);
			}

			/// <summary>
			/// The technology name is handed to the screen before ShowWindow is called, so the
			/// screen already holds it when it is shown.
			/// </summary>
			internal bool OnTechnologyCompletedClicked(Notification<TechnologyCompletedNotificationData> n, NotificationContext c)
			{
				TechnologyScreen window = Helpers.WindowsUtils.GetWindow<TechnologyScreen>();
				window.SetNextTechnologyToMoveOnShow(n.Data.TechnologyDefinitionName);
				Helpers.WindowsUtils.ShowWindow(window, instant: true);
				return true;
			}

			/// <summary>
			/// Tenet notifications also use the shared NotificationImmersiveWindow.
			/// </summary>
			internal IIntrusiveWindow GetTenetChosenIntrusiveWindow()
			{
				return Helpers.WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			/// <summary>
			/// Title contains only the religion name.
			/// </summary>
			internal string GetTenetChosenTitle(Notification<TenetChosenNotificationData> notif, NotificationContext context)
			{
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<TenetChosenNotificationData>();
				return Utils.TextUtils.Localize(notificationUIMapper.Title, notif.Data.ReligionName.ToString());
			}

			/// <summary>
			/// When the notification is shown in the immersive context, GetEmpireName gets an extra
			/// true flag; in any other context it gets false.
			/// </summary>
			internal string GetTenetChosenDescription(Notification<TenetChosenNotificationData> notif, NotificationContext context)
			{
				string title = Utils.DataUtils.GetTitle(notif.Data.TenetName);
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<TenetChosenNotificationData>();
				string empireName = Utils.GameUtils.GetEmpireName(notif.Data.LeaderIndex, global::Cyrotor.Mercury.UI.EmpireColor.PrimaryAlt, context == NotificationContext.Immersive);
				return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, title);
			}

			/// <summary>
			/// Opens the religion tenets screen instantly, whatever tenet the notification names.
			/// </summary>
			internal bool OnTenetChosenClicked(Notification<TenetChosenNotificationData> n, NotificationContext c)
			{
				Helpers.WindowsUtils.ShowWindow(Helpers.WindowsUtils.GetWindow<ReligionTenetsScreen>(), instant: true);
				return true;
			}

			/// <summary>
			/// Describes a trade with another empire, with a separate four-parameter template for
			/// trades forwarded through a third empire.
			/// </summary>
			internal string GetTradeDescription(Notification<TradeNotificationData> notif, NotificationContext context)
			{
				ResourceType resource = notif.Data.Resource;
				Cyrotor.UI.UIMapper uIMapper = Utils.GameUtils.Resources.GetUIMapper(resource);
				// A resource with no UIMapper is logged as an error, and the error text is
				// returned before any empire or price text is built.
				if (uIMapper == null)
				{
					Diagnostics.LogError("Invalid UIMapper for 'TradeNotificationData' with resource '" + resource.ToString() + "'.");
					return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'TradeNotificationData' (" + resource.ToString());
				}
				// The resource label is the mapper's symbol, a space, and then its localized
				// title.
				string resourceName = ((!(uIMapper != null)) ? Utils.TextUtils.ErrorText($"Resource {resource}") : (uIMapper.Symbol + " " + Utils.TextUtils.Localize(uIMapper.Title)));
				string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, global::Cyrotor.Mercury.UI.EmpireColor.PrimarySlot0);
				string sellingPrice = Utils.FormatUtils.FormatAmount(notif.Data.SellingPrice);
				// A forwarding trade uses the tradeForwardNotificationDataDescription key with 4u
				// and then adds exactly four parameters: the resource, the partner empire, the
				// empire the trade was forwarded from, and the price.
				if (notif.Data.IsForwardingTrade)
				{
					return Utils.TextUtils.StartLocalize(tradeForwardNotificationDataDescription, 4u).AddParam(resourceName).AddParam(empireName)
						.AddParam(Utils.GameUtils.GetEmpireName(notif.Data.SourceForwardedEmpireIndex, global::Cyrotor.Mercury.UI.EmpireColor.PrimarySlot0))
						.AddParam(sellingPrice)
						.Translate();
				}
				// A direct trade uses the mapper's Description with three parameters, the
				// resource, the partner empire and the price, in the same order as the first three
				// of the forwarding variant.
				return Utils.TextUtils.StartLocalize(Utils.DataUtils.GetNotificationUIMapper<TradeNotificationData>().Description).AddParam(resourceName).AddParam(empireName)
					.AddParam(sellingPrice)
					.Translate();
			}

			internal bool OnTradeClicked(Notification<TradeNotificationData> notif, NotificationContext context)
			{
				// The camera always focuses on the resource tile; the cursor changes only in the
				// branch below.
				Vector2 screenCenter = new Vector2(0.5f, 0.5f);
				WorldPosition position = new WorldPosition(notif.Data.ResourceTileIndex);
				Presentation.Presentation.PresentationCameraController.FocusCameraAt(position, screenCenter);
				// The cursor changes to diplomatic trade with the other empire only when the local
				// empire has a district on that tile, shown by an index of zero or more.
				int districtIndexAt = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.GetDistrictIndexAt(notif.Data.ResourceTileIndex);
				if (districtIndexAt >= 0)
				{
					_ = Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.DistrictInfo.Data[districtIndexAt];
					Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticTradeCursor(notif.Data.OtherEmpireIndex);
				}
				return true;
			}

			/// <summary>
			/// On the origin side, the other party is the destination empire; its name comes before
			/// the resource title in the template.
			/// </summary>
			internal string GetTradeRoadDestroyedOriginDescription(Notification<TradeRoadDestroyedOriginNotificationData> notif, NotificationContext context)
			{
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<TradeRoadDestroyedOriginNotificationData>();
				string empireName = Utils.GameUtils.GetEmpireName(notif.Data.DestinationEmpireIndex, global::Cyrotor.Mercury.UI.EmpireColor.PrimaryAlt);
				Cyrotor.UI.UIMapper uIMapper = Utils.GameUtils.Resources.GetUIMapper(notif.Data.ResourceType);
				return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, uIMapper.Title);
			}

			/// <summary>
			/// A zero ExtractorGUID leaves nothing to select, so the handler returns false before
			/// it looks at any empire.
			/// </summary>
			internal bool OnTradeRoadDestroyedOriginClicked(Notification<TradeRoadDestroyedOriginNotificationData> notif, NotificationContext context)
			{
				if (notif.Data.ExtractorGUID == SimulationEntityGUID.Zero)
				{
					return false;
				}
				// For a major empire, the diplomatic cursor opens on that empire with the
				// extractor selected. For any other empire, the camera centers on the resource
				// tile, and returns false if the tile index is negative.
				if (Utils.GameUtils.IsMajorEmpire(notif.Data.DestinationEmpireIndex))
				{
					Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(notif.Data.DestinationEmpireIndex, notif.Data.ExtractorGUID);
				}
				else
				{
					if (notif.Data.ResourceTileIndex < 0)
					{
						return false;
					}
					Presentation.Presentation.PresentationCameraController.CenterCameraAt(notif.Data.ResourceTileIndex);
				}
				return true;
			}

			/// <summary>
			/// Mirror of the origin description: here the other party is the origin empire, again
			/// named before the resource title.
			/// </summary>
			internal string GetTradeRoadDestroyedDestinationDescription(Notification<TradeRoadDestroyedDestinationNotificationData> notif, NotificationContext context)
			{
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<TradeRoadDestroyedDestinationNotificationData>();
				string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OriginEmpireIndex, global::Cyrotor.Mercury.UI.EmpireColor.PrimaryAlt);
				Cyrotor.UI.UIMapper uIMapper = Utils.GameUtils.Resources.GetUIMapper(notif.Data.ResourceType);
				return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, uIMapper.Title);
			}

			/// <summary>
			/// Same three-way result as OnTradeRoadDestroyedOriginClicked, with OriginEmpireIndex
			/// as the other party: false for a zero extractor, the diplomatic cursor for a major
			/// empire, otherwise a camera center on a non-negative resource tile.
			/// </summary>
			internal bool OnTradeRoadDestroyedDestinationClicked(Notification<TradeRoadDestroyedDestinationNotificationData> notif, NotificationContext context)
			{
				if (notif.Data.ExtractorGUID == SimulationEntityGUID.Zero)
				{
					return false;
				}
				if (Utils.GameUtils.IsMajorEmpire(notif.Data.OriginEmpireIndex))
				{
					Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(notif.Data.OriginEmpireIndex, notif.Data.ExtractorGUID);
				}
				else
				{
					if (notif.Data.ResourceTileIndex < 0)
					{
						return false;
					}
					Presentation.Presentation.PresentationCameraController.CenterCameraAt(notif.Data.ResourceTileIndex);
				}
				return true;
			}

			/// <summary>
			/// Unlike the destroyed-road texts, the frozen-road templates receive the resource
			/// title first and the empire name second.
			/// </summary>
			internal string GetTradeRoadFreezedOriginDescription(Notification<TradeRoadFreezedOriginNotificationData> notif, NotificationContext context)
			{
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<TradeRoadFreezedOriginNotificationData>();
				string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, global::Cyrotor.Mercury.UI.EmpireColor.PrimaryAlt);
				Cyrotor.UI.UIMapper uIMapper = Utils.GameUtils.Resources.GetUIMapper(notif.Data.Resource);
				return Utils.TextUtils.Localize(notificationUIMapper.Description, uIMapper.Title, empireName);
			}

			/// <summary>
			/// Follows the same guard and branching as the destroyed-road handlers, using
			/// OtherEmpireIndex as the empire to check.
			/// </summary>
			internal bool OnTradeRoadFreezedOriginClicked(Notification<TradeRoadFreezedOriginNotificationData> notif, NotificationContext context)
			{
				if (notif.Data.ExtractorGUID == SimulationEntityGUID.Zero)
				{
					return false;
				}
				if (Utils.GameUtils.IsMajorEmpire(notif.Data.OtherEmpireIndex))
				{
					Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(notif.Data.OtherEmpireIndex, notif.Data.ExtractorGUID);
				}
				else
				{
					if (notif.Data.ResourceTileIndex < 0)
					{
						return false;
					}
					Presentation.Presentation.PresentationCameraController.CenterCameraAt(notif.Data.ResourceTileIndex);
				}
				return true;
			}

			/// <summary>
			/// Builds the same arguments, in the same order, as the frozen-road origin description,
			/// but fills the destination notification's own template.
			/// </summary>
			internal string GetTradeRoadFreezedDestinationDescription(Notification<TradeRoadFreezedDestinationNotificationData> notif, NotificationContext context)
			{
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<TradeRoadFreezedDestinationNotificationData>();
				string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, global::Cyrotor.Mercury.UI.EmpireColor.PrimaryAlt);
				Cyrotor.UI.UIMapper uIMapper = Utils.GameUtils.Resources.GetUIMapper(notif.Data.Resource);
				return Utils.TextUtils.Localize(notificationUIMapper.Description, uIMapper.Title, empireName);
			}

			/// <summary>
			/// Same checks as OnTradeRoadFreezedOriginClicked: a zero extractor returns false, a
			/// major OtherEmpireIndex opens the diplomatic cursor, and any other empire centers the
			/// camera on a non-negative resource tile.
			/// </summary>
			internal bool OnTradeRoadFreezedDestinationClicked(Notification<TradeRoadFreezedDestinationNotificationData> notif, NotificationContext context)
			{
				if (notif.Data.ExtractorGUID == SimulationEntityGUID.Zero)
				{
					return false;
				}
				if (Utils.GameUtils.IsMajorEmpire(notif.Data.OtherEmpireIndex))
				{
					Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(notif.Data.OtherEmpireIndex, notif.Data.ExtractorGUID);
				}
				else
				{
					if (notif.Data.ResourceTileIndex < 0)
					{
						return false;
					}
					Presentation.Presentation.PresentationCameraController.CenterCameraAt(notif.Data.ResourceTileIndex);
				}
				return true;
			}

			/// <summary>
			/// Merges a stack of ransack-gain notifications into one description. Only the first
			/// length entries are read, and each must be a
			/// Notification&lt;TradeRansackGainedNotificationData&gt;, or the cast throws.
			/// </summary>
			internal string GetTradeRansackGainedStackableDescription(global::Cyrotor.Mercury.Interop.Notification[] notifs, int length)
			{
				FixedPoint fixedPoint = FixedPoint.Zero;
				// Sums RansackValue over the stack. For example, values 1.5, 2 and 0.25 give 3.75,
				// which is then formatted colored to one fraction digit; a length of zero leaves
				// the sum at FixedPoint.Zero.
				for (int i = 0; i < length; i++)
				{
					Notification<TradeRansackGainedNotificationData> notification = (Notification<TradeRansackGainedNotificationData>)notifs[i];
					fixedPoint += notification.Data.RansackValue;
				}
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<TradeRansackGainedNotificationData>();
				// The values are summed before the mapper is checked, so a null mapper still logs
				// an error and returns error text after the loop has run.
				if (notificationUIMapper == null)
				{
					Diagnostics.LogError("Invalid UIMapper for 'TradeRansackGainedNotificationData'.");
					return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'TradeRansackGainedNotificationData'");
				}
				return Utils.TextUtils.Localize(notificationUIMapper.Description, Utils.FormatUtils.FormatAmount(fixedPoint, colored: true, Rounding.OneFractionDigit), true);
			}

			internal bool OnTradeRansackGainedClicked(Notification<TradeRansackGainedNotificationData> notif, NotificationContext context)
			{
				// Prefers the ransacked tile. For example, RansackedTileIndex -1 with
				// ResourceTileIndex 42 centers on tile 42, and if both indices are negative the
				// handler returns false.
				int tileIndex = notif.Data.RansackedTileIndex;
				if (tileIndex < 0)
				{
					tileIndex = notif.Data.ResourceTileIndex;
				}
				if (tileIndex >= 0)
				{
					Presentation.Presentation.PresentationCameraController.CenterCameraAt(new WorldPosition(tileIndex));
					return true;
				}
				return false;
			}

			/// <summary>
			/// Elimination of the local empire also uses the shared NotificationImmersiveWindow.
			/// </summary>
			internal IIntrusiveWindow GetYourEmpireHasBeenEliminatedIntrusiveWindow()
			{
				return Helpers.WindowsUtils.GetWindow<NotificationImmersiveWindow>();
			}

			internal string GetYourEmpireHasBeenEliminatedDescription(Notification<YourEmpireHasBeenEliminatedNotificationData> notif, NotificationContext context)
			{
				// An EliminationInitiator of zero or more names the empire responsible and selects
				// the key that takes that name. A negative value selects the key with no
				// parameter.
				if (notif.Data.EliminationInitiator >= 0)
				{
					string keyWithInitiator = "%YourEmpireHasBeenEliminatedNotificationDescriptionWithInitiator";
					// The immersive flag is passed to GetEmpireName here in the same way as in
					// GetTenetChosenDescription.
					string empireName = Utils.GameUtils.GetEmpireName(notif.Data.EliminationInitiator, global::Cyrotor.Mercury.UI.EmpireColor.PrimaryAlt, context == NotificationContext.Immersive);
					return Utils.TextUtils.Localize(keyWithInitiator, empireName);
				}
				string keyWithoutInitiator = "%YourEmpireHasBeenEliminatedNotificationDescriptionWithoutInitiator";
				return Utils.TextUtils.Localize(keyWithoutInitiator);
			}

			internal string GetFameChallengeResultDescription(Notification<FameChallengeResultNotificationData> notif, NotificationContext context)
			{
				// A null mapper is logged and turned into error text, the same handling as in the
				// trade and ransack builders.
				Cyrotor.UI.UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<FameChallengeResultNotificationData>();
				if (notificationUIMapper == null)
				{
					Diagnostics.LogError("Invalid UIMapper for 'FameChallengeResultNotificationData'.");
					return Utils.TextUtils.ErrorText("Missing NotificationUIMapper 'FameChallengeResultNotificationData'");
				}
				string description = notificationUIMapper.Description;
				// The fame gain is the only parameter and is turned into text with ToString, with
				// no amount formatting.
				return Utils.TextUtils.Localize(description, notif.Data.FameGain.ToString());
			}

			/// <summary>
			/// Returns true without moving the camera or opening any window.
			/// </summary>
			internal bool OnFameChallengeResultClicked(Notification<FameChallengeResultNotificationData> n, NotificationContext c)
			{
				return true;
			}
		}
	}
}
