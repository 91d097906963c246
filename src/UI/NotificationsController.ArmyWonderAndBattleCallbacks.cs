/*
 * These static callbacks supply the text, images, windows and click actions for notifications
 * about armies lost or destroyed, artificial wonders, forced surrender, holy sites, religion
 * changes, battles, bombardment and war declarations. Each callback takes an
 * `Interop.Notification<T>` and a `NotificationContext`. Each reads its payload together with the
 * current `Snapshots` presentation data. Title and description builders fetch the `UIMapper` for
 * their payload type and pass formatted names or numbers into its localized format strings. Focus
 * callbacks move the camera or change the cursor, and they return false when there is no place to
 * show. The surrender description also uses the shared `Utils.GameUtils.StringBuilder`, so it
 * clears that builder before appending.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public partial class NotificationsController : INotificationsController
    {
		
		/// <summary>
		/// Looks up the army's current index from its GUID. If the army is no longer in the
		/// presentation data, it returns false and the camera stays put. Otherwise it focuses on
		/// the army's tile and switches the cursor to that army.
		/// </summary>
		private static bool FocusArmyLostAtSea(Interop.Notification<ArmyLostAtSeaNotificationData> notif, NotificationContext context)
		{
			int armyIndex;
			// The notification carries only a GUID, so the index into `ArmyInfo` has to be
			// resolved against the current snapshot each time.
			if (!Snapshots.GameSnapshot.PresentationData.TryGetIndexForArmy(notif.Data.ArmyGUID, out armyIndex))
			{
				return false;
			}
			// This point is half of each screen axis. The other tile-focus handlers in this file
			// use it with the same 0.05f and 1f arguments.
			Vector2 screenCenter = new Vector2(0.5f, 0.5f);
			WorldPosition position = new WorldPosition(Snapshots.GameSnapshot.PresentationData.ArmyInfo[armyIndex].TileIndex);
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(position, screenCenter, 0.05f, 1f);
			// The cursor change runs after the camera move, so the army is selected once it is in
			// view.
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToArmyCursor(notif.Data.ArmyGUID);
			return true;
		}

		/// <summary>
		/// The army no longer exists here, so the tile comes from the payload rather than from
		/// `ArmyInfo`. A negative `TileIndex`, for example -1, means there is no location: the
		/// method returns false and the camera does not move.
		/// </summary>
		private static bool FocusArmyLostAtSeaDestroyed(Interop.Notification<ArmyLostAtSeaDestroyedNotificationData> notif, NotificationContext context)
		{
			if (notif.Data.TileIndex < 0)
			{
				return false;
			}
			Vector2 screenCenter = new Vector2(0.5f, 0.5f);
			WorldPosition position = new WorldPosition(notif.Data.TileIndex);
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(position, screenCenter, 0.05f, 1f);
			return true;
		}

		/// <summary>
		/// This handler follows the same negative-tile check and camera focus as
		/// `FocusArmyLostAtSeaDestroyed`, for armies destroyed while retreating.
		/// </summary>
		private static bool FocusArmyRetreatDestroyed(Interop.Notification<ArmyRetreatDestroyedNotificationData> notif, NotificationContext context)
		{
			if (notif.Data.TileIndex < 0)
			{
				return false;
			}
			Vector2 screenCenter = new Vector2(0.5f, 0.5f);
			WorldPosition position = new WorldPosition(notif.Data.TileIndex);
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(position, screenCenter, 0.05f, 1f);
			return true;
		}

		/// <summary>
		/// This handler follows the same negative-tile check and camera focus, for armies destroyed
		/// while trespassing.
		/// </summary>
		private static bool FocusArmyTrespassingDestroyed(Interop.Notification<ArmyTrespassingDestroyedNotificationData> notif, NotificationContext context)
		{
			if (notif.Data.TileIndex < 0)
			{
				return false;
			}
			Vector2 screenCenter = new Vector2(0.5f, 0.5f);
			WorldPosition position = new WorldPosition(notif.Data.TileIndex);
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(position, screenCenter, 0.05f, 1f);
			return true;
		}

		/// <summary>
		/// The window getters in this file each return the `NotificationImmersiveWindow` instance
		/// from `WindowsUtils`.
		/// </summary>
		private static IIntrusiveWindow GetArtificialWonderUnlockedWindow()
		{
			return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
		}

		/// <summary>
		/// Resets the cursor to default first, then asks the `ManagementBanner` to show the
		/// artificial wonders window. It returns true unconditionally.
		/// </summary>
		private static bool OpenArtificialWonders(Interop.Notification<ArtificialWonderUnlockedNotificationData> notif, NotificationContext context)
		{
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDefaultCursor(true);
			WindowsUtils.GetWindow<ManagementBanner>().UpdateArtificialWondersWindowVisibility(true, false);
			return true;
		}

		private static IIntrusiveWindow GetArtificialWonderCompletedWindow()
		{
			return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
		}

		private static string GetArtificialWonderCompletedTitle(Interop.Notification<ArtificialWonderCompletedByYouNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<ArtificialWonderCompletedByYouNotificationData>();
			// Taken by `ref` so the `ArtificialWonderInfo` entry is read in place.
			// `ArtificialWonderIndex` must be within the snapshot array, or the indexing throws.
			ref ArtificialWonderInfo wonderInfo = ref Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo[notif.Data.ArtificialWonderIndex];
			// The wonder's name goes through `GetLocalizedTitle` and is inserted as the single
			// argument of the mapper's title format.
			return Utils.TextUtils.Localize(notificationUIMapper.Title, Utils.DataUtils.GetLocalizedTitle(wonderInfo.Definition.Name), false);
		}

		private static UITexture GetArtificialWonderCompletedImage(Interop.Notification<ArtificialWonderCompletedByYouNotificationData> notif, NotificationContext context)
		{
			ref ArtificialWonderInfo wonderInfo = ref Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo[notif.Data.ArtificialWonderIndex];
			// The image is looked up by the wonder definition name at the `Tooltip` image size.
			return Utils.DataUtils.GetImage(wonderInfo.Definition.Name, Helpers.DataUtils.ImageSize.Tooltip);
		}

		private static NarratorData GetArtificialWonderCompletedNarrator(Interop.Notification<ArtificialWonderCompletedByYouNotificationData> notif, NotificationContext context)
		{
			ref ArtificialWonderInfo wonderInfo = ref Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo[notif.Data.ArtificialWonderIndex];
			// The narrator entry is identified by the wonder definition name plus the
			// `ArtificialWonder` entry type.
			return new NarratorData
			{
				Name = wonderInfo.Definition.Name,
				EntryType = NarratorEntryType.ArtificialWonder
			};
		}

		/// <summary>
		/// Centers the camera on the wonder's tile. Unlike `FocusArtificialWonderDestroyed`, there
		/// is no explored check, and it returns true.
		/// </summary>
		private static bool FocusArtificialWonderCompleted(Interop.Notification<ArtificialWonderCompletedByYouNotificationData> notif, NotificationContext context)
		{
			ref ArtificialWonderInfo wonderInfo = ref Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo[notif.Data.ArtificialWonderIndex];
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(wonderInfo.TileIndex);
			return true;
		}

		private static IIntrusiveWindow GetForcedToSurrenderWindow()
		{
			return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
		}

		private static string GetForcedToSurrenderTitle(Interop.Notification<ForcedToSurrenderNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<ForcedToSurrenderNotificationData>();
			// The title's empire name passes false as the third argument, whereas the description
			// ties that argument to the immersive context.
			string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Highlighted, false, false);
			return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName, false);
		}

		/// <summary>
		/// Builds one line per surrender term in this order: vassal submission if included, each
		/// included demand, each included territory, then money retribution. The finished list goes
		/// into the mapper's description as one argument. Empty arrays and false flags add nothing,
		/// so with no terms an empty string is inserted.
		/// </summary>
		private static string GetForcedToSurrenderDescription(Interop.Notification<ForcedToSurrenderNotificationData> notif, NotificationContext context)
		{
			// The builder is a shared static, so clearing it first keeps text left by earlier
			// callers out of this description.
			Utils.GameUtils.StringBuilder.Clear();
			if (notif.Data.SubmissionIncluded)
			{
				// The submission line names the other empire, with the third argument set only in
				// the immersive context.
				Utils.GameUtils.StringBuilder.AppendLine(Utils.TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelSubmissionVassalTitle", Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Highlighted, context == NotificationContext.Immersive, false), false));
			}
			int demandCount = notif.Data.IncludedDemands.Length;
			for (int i = 0; i < demandCount; i++)
			{
				// Each demand is read by `ref` and localized from its gain type and gain data,
				// relative to the other empire.
				ref SurrenderDemandInfo demandInfo = ref notif.Data.IncludedDemands[i];
				Utils.GameUtils.StringBuilder.AppendLine(Utils.GameUtils.Diplomacy.LocalizeDemandGainTitle(demandInfo.DemandGainType, ref demandInfo.DemandGain, notif.Data.OtherEmpireIndex));
			}
			int territoryCount = notif.Data.SurrenderTerritories.Length;
			for (int j = 0; j < territoryCount; j++)
			{
				ref SurrenderTerritoryInfo surrenderTerritory = ref notif.Data.SurrenderTerritories[j];
				// Territories listed but not marked `Included` are skipped.
				if (surrenderTerritory.Included)
				{
					// The territory index is mapped to the territory's GUID through the game
					// snapshot.
					ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[surrenderTerritory.TerritoryIndex];
					// Only `GainGuid` is set, so territories go through the same
					// `LocalizeDemandGainTitle` path as other demands, with the type `Territory`.
					DemandGain demandGain = new DemandGain
					{
						GainGuid = territoryInfo.GUID
					};
					Utils.GameUtils.StringBuilder.AppendLine(Utils.GameUtils.Diplomacy.LocalizeDemandGainTitle(DemandGainType.Territory, ref demandGain, notif.Data.OtherEmpireIndex));
				}
			}
			if (notif.Data.MoneyRetributionIncluded)
			{
				// The total is the number of retributions times the gain per retribution. For
				// example, 3 retributions of 50 are formatted as a money cost of 150.
				Utils.GameUtils.StringBuilder.AppendLine(Utils.TextUtils.Localize("%DiplomaticCrisisPanelSurrenderPanelMoneyRetributionTitle", Utils.FormatUtils.FormatMoneyCost(notif.Data.NumberOfMoneyRetribution * notif.Data.MoneyGainPerRetribution, false), false));
			}
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<ForcedToSurrenderNotificationData>();
			// `ToString` runs after every append, so the description holds all of the lines built
			// above.
			return Utils.TextUtils.Localize(notificationUIMapper.Description, Utils.GameUtils.StringBuilder.ToString(), false);
		}

		private static bool ShowForcedToSurrenderDiplomacy(Interop.Notification<ForcedToSurrenderNotificationData> notif, NotificationContext context)
		{
			// Switches to the diplomatic cursor aimed at the empire that forced the surrender.
			Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(notif.Data.OtherEmpireIndex);
			return true;
		}

		private static IIntrusiveWindow GetArtificialWonderDestroyedWindow()
		{
			return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
		}

		private static string GetArtificialWonderDestroyedTitle(Interop.Notification<ArtificialWonderDestroyedNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<ArtificialWonderDestroyedNotificationData>();
			ref ArtificialWonderInfo wonderInfo = ref Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo[notif.Data.ArtificialWonderIndex];
			// This title uses `GetTitle` on the wonder name, where the completed-wonder title uses
			// `GetLocalizedTitle`.
			return Utils.TextUtils.Localize(notificationUIMapper.Title, Utils.DataUtils.GetTitle(wonderInfo.Definition.Name), false);
		}

		/// <summary>
		/// The damage source is checked first: `RuinDecay`, `Event` and `MinorDecay` each get a
		/// fixed text with no empire. For any other source, a non-negative `DestroyerEmpireIndex`
		/// names the destroying empire. If neither applies, for example an index of -1 with another
		/// source, it logs an error and returns error text.
		/// </summary>
		private static string GetArtificialWonderDestroyedDescription(Interop.Notification<ArtificialWonderDestroyedNotificationData> notif, NotificationContext context)
		{
			if (notif.Data.DamageSource == DistrictDestructionSource.RuinDecay)
			{
				return Utils.TextUtils.Localize("%ArtificialWonderDestroyedByRuinDecayNotificationDescription", false);
			}
			if (notif.Data.DamageSource == DistrictDestructionSource.Event)
			{
				return Utils.TextUtils.Localize("%ArtificialWonderDestroyedByEventNotificationDescription", false);
			}
			if (notif.Data.DamageSource == DistrictDestructionSource.MinorDecay)
			{
				return Utils.TextUtils.Localize("%ArtificialWonderDestroyedByMinorDecayNotificationDescription", false);
			}
			if (notif.Data.DestroyerEmpireIndex >= 0)
			{
				return Utils.TextUtils.Localize("%ArtificialWonderDestroyedByEmpireNotificationDescription", Utils.GameUtils.GetEmpireName(notif.Data.DestroyerEmpireIndex, EmpireColor.Highlighted, context == NotificationContext.Immersive, false), false);
			}
			Diagnostics.LogError("Unknown empire for ArtificialWonder destruction.");
			return Utils.TextUtils.ErrorText("Unknown empire for ArtificialWonder destruction.");
		}

		/// <summary>
		/// Returns false without moving the camera when the wonder's tile is unexplored for the
		/// local view.
		/// </summary>
		private static bool FocusArtificialWonderDestroyed(Interop.Notification<ArtificialWonderDestroyedNotificationData> notif, NotificationContext context)
		{
			ref ArtificialWonderInfo wonderInfo = ref Snapshots.ArtificialWondersSnapshot.PresentationData.ArtificialWonderInfo[notif.Data.ArtificialWonderIndex];
			if (!Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileExplored(wonderInfo.TileIndex))
			{
				return false;
			}
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(wonderInfo.TileIndex);
			return true;
		}

		private static IIntrusiveWindow GetHolySiteDestroyedWindow()
		{
			return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
		}

		private static string GetHolySiteDestroyedTitle(Interop.Notification<HolySiteDestroyedNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<HolySiteDestroyedNotificationData>();
			// The territory is found through the local empire's tile data at the payload's
			// `TileIndex`, which must be a valid tile index here.
			int territoryIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[notif.Data.TileIndex].TerritoryIndex;
			string title = Utils.DataUtils.GetTitle(notif.Data.HolySiteName);
			string territoryName = Utils.GameUtils.GetTerritoryName(territoryIndex, EmpireColor.None);
			// Both arguments go into the mapper's title format: first the holy site title, then
			// the territory name without empire coloring.
			return Utils.TextUtils.Localize(notificationUIMapper.Title, title, territoryName, false, false);
		}

		/// <summary>
		/// Uses the same ordering as the wonder description: the three sources without an empire
		/// first, then a known destroyer, then logged error text.
		/// </summary>
		private static string GetHolySiteDestroyedDescription(Interop.Notification<HolySiteDestroyedNotificationData> notif, NotificationContext context)
		{
			if (notif.Data.DamageSource == DistrictDestructionSource.RuinDecay)
			{
				return Utils.TextUtils.Localize("%HolySiteDestroyedByRuinDecayNotificationDescription", false);
			}
			if (notif.Data.DamageSource == DistrictDestructionSource.Event)
			{
				return Utils.TextUtils.Localize("%HolySiteDestroyedByEventNotificationDescription", false);
			}
			if (notif.Data.DamageSource == DistrictDestructionSource.MinorDecay)
			{
				return Utils.TextUtils.Localize("%HolySiteDestroyedByMinorDecayNotificationDescription", false);
			}
			if (notif.Data.DestroyerEmpireIndex >= 0)
			{
				return Utils.TextUtils.Localize("%HolySiteDestroyedByEmpireNotificationDescription", Utils.GameUtils.GetEmpireName(notif.Data.DestroyerEmpireIndex, EmpireColor.Highlighted, context == NotificationContext.Immersive, false), false);
			}
			Diagnostics.LogError("Unknown empire for holy site destruction.");
			return Utils.TextUtils.ErrorText("Unknown empire for holy site destruction.");
		}

		/// <summary>
		/// Centers the camera on the holy site's tile only if that tile is explored, and returns
		/// false otherwise.
		/// </summary>
		private static bool FocusHolySiteDestroyed(Interop.Notification<HolySiteDestroyedNotificationData> notif, NotificationContext context)
		{
			if (!Cyrotor.Mercury.Presentation.Presentation.PresentationVisibilityController.IsTileExplored(notif.Data.TileIndex))
			{
				return false;
			}
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.CenterCameraAt(notif.Data.TileIndex);
			return true;
		}

		private static IIntrusiveWindow GetReligionChangedWindow()
		{
			return WindowsUtils.GetWindow<NotificationImmersiveWindow>();
		}

		private static string GetReligionChangedDescription(Interop.Notification<ReligionChangedNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<ReligionChangedNotificationData>();
			string empireName = Utils.GameUtils.GetEmpireName(notif.Data.LeaderIndex, EmpireColor.Highlighted, context == NotificationContext.Immersive, false);
			// The `object[]` form passes the religion name first and the leader's empire name
			// second, which matches their order in the mapper's description.
			return Utils.TextUtils.Localize(notificationUIMapper.Description, new object[]
			{
				notif.Data.ReligionName,
				empireName
			});
		}

		private static bool ShowReligionTenets(Interop.Notification<ReligionChangedNotificationData> notif, NotificationContext context)
		{
			// Opens the religion tenets screen from the `WindowsUtils` instance, passing false,
			// and returns true.
			WindowsUtils.ShowWindow(WindowsUtils.GetWindow<ReligionTenetsScreen>(), false);
			return true;
		}

		/// <summary>
		/// Walks from battle position to tile, from tile to territory, and from the territory's
		/// settlement GUID to a settlement index. It returns true only when no settlement is found
		/// (index below 0) and the battle is a siege. For example, a siege with index -1 gives
		/// true, and a field battle gives false whatever the index.
		/// </summary>
		private static bool IsBattleWonSiegeWithoutSettlement(Interop.Notification<BattleWonNotificationData> notif)
		{
			ref TileInfo tileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[notif.Data.BattlePosition.ToTileIndex()];
			ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[(int)tileInfo.TerritoryIndex];
			return Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(territoryInfo.SettlementGUID) < 0 && notif.Data.IsSiege;
		}

		private static string GetBattleWonTitle(Interop.Notification<BattleWonNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<BattleWonNotificationData>();
			// `BattlePosition` is converted to a tile index, and the tile's `TerritoryIndex` is
			// cast to `int` to index the territory data.
			ref TileInfo tileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[notif.Data.BattlePosition.ToTileIndex()];
			ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[(int)tileInfo.TerritoryIndex];
			int settlementIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(territoryInfo.SettlementGUID);
			// The battle name is built from the territory index, the settlement index (which may
			// be negative) and the siege flag.
			string localizedBattleName = Utils.GameUtils.MilitaryForce.GetLocalizedBattleName((int)tileInfo.TerritoryIndex, settlementIndex, notif.Data.IsSiege, false);
			return Utils.TextUtils.Localize(notificationUIMapper.Title, localizedBattleName, false);
		}

		private static string GetBattleWonDescription(Interop.Notification<BattleWonNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<BattleWonNotificationData>();
			ref TileInfo tileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[notif.Data.BattlePosition.ToTileIndex()];
			ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[(int)tileInfo.TerritoryIndex];
			int settlementIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(territoryInfo.SettlementGUID);
			string localizedBattleName = Utils.GameUtils.MilitaryForce.GetLocalizedBattleName((int)tileInfo.TerritoryIndex, settlementIndex, notif.Data.IsSiege, false);
			string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Highlighted, false, false);
			// Three arguments go in order: battle name, opposing empire, and moral gain converted
			// to float.
			return Utils.TextUtils.Localize(notificationUIMapper.Description, localizedBattleName, empireName, (float)notif.Data.MoralGain, false, false, false);
		}

		private static bool FocusBattleWon(Interop.Notification<BattleWonNotificationData> notif, NotificationContext context)
		{
			// This call uses the `FocusCameraAt` overload that takes only the position, unlike the
			// tile-focus handlers above.
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(notif.Data.BattlePosition);
			return true;
		}

		private static string GetBattleLostTitle(Interop.Notification<BattleLostNotificationData> notif, NotificationContext context)
		{
			// A retreat picks the mapper from `battleRetreatNotificationData` instead of the
			// `BattleLost` mapper, so the same payload type can show retreat wording.
			UIMapper uIMapper;
			if (notif.Data.IsRetreat)
			{
				uIMapper = Utils.DataUtils.GetUIMapper(battleRetreatNotificationData);
			}
			else
			{
				uIMapper = Utils.DataUtils.GetNotificationUIMapper<BattleLostNotificationData>();
			}
			ref TileInfo tileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[notif.Data.BattlePosition.ToTileIndex()];
			ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[(int)tileInfo.TerritoryIndex];
			int settlementIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(territoryInfo.SettlementGUID);
			string localizedBattleName = Utils.GameUtils.MilitaryForce.GetLocalizedBattleName((int)tileInfo.TerritoryIndex, settlementIndex, notif.Data.IsSiege, false);
			return Utils.TextUtils.Localize(uIMapper.Title, localizedBattleName, false);
		}

		/// <summary>
		/// Uses the same lookup chain and test as `IsBattleWonSiegeWithoutSettlement`, applied to a
		/// lost battle.
		/// </summary>
		private static bool IsBattleLostSiegeWithoutSettlement(Interop.Notification<BattleLostNotificationData> notif)
		{
			ref TileInfo tileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[notif.Data.BattlePosition.ToTileIndex()];
			ref TerritoryInfo territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[(int)tileInfo.TerritoryIndex];
			return Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(territoryInfo.SettlementGUID) < 0 && notif.Data.IsSiege;
		}

		/// <summary>
		/// Uses the same retreat-based mapper choice as the title, but the description fills in
		/// only the opposing empire and the moral loss, not the battle name.
		/// </summary>
		private static string GetBattleLostDescription(Interop.Notification<BattleLostNotificationData> notif, NotificationContext context)
		{
			UIMapper uIMapper;
			if (notif.Data.IsRetreat)
			{
				uIMapper = Utils.DataUtils.GetUIMapper(battleRetreatNotificationData);
			}
			else
			{
				uIMapper = Utils.DataUtils.GetNotificationUIMapper<BattleLostNotificationData>();
			}
			string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Highlighted, false, false);
			return Utils.TextUtils.Localize(uIMapper.Description, empireName, (float)notif.Data.MoralLoss);
		}

		private static bool FocusBattleLost(Interop.Notification<BattleLostNotificationData> notif, NotificationContext context)
		{
			// Focuses the camera on the battle position, using the overload that takes only the
			// position.
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(notif.Data.BattlePosition);
			return true;
		}

		private static string GetBombardmentSufferedTitle(Interop.Notification<BombardmentSufferedNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<BombardmentSufferedNotificationData>();
			// `StackPoolAllocationIndex` selects the aftermath stack. The title shows that stack's
			// allocation count, passed as float.
			ref BombardmentAftermathStack aftermathStack = ref Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathStack.Data[notif.Data.StackPoolAllocationIndex];
			return Utils.TextUtils.Localize(notificationUIMapper.Title, (float)aftermathStack.AftermathAllocationIndexCount, false);
		}

		/// <summary>
		/// When every strike in the stack came from one striker, that empire is named, and the
		/// `IsStealthy` flag is passed as the last argument. Otherwise a localization key for
		/// multiple strikers is passed in place of a name.
		/// </summary>
		private static string GetBombardmentSufferedDescription(Interop.Notification<BombardmentSufferedNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<BombardmentSufferedNotificationData>();
			ref BombardmentAftermathStack aftermathStack = ref Snapshots.BombardmentAftermathSnapshot.PresentationData.BombardmentAftermathStack.Data[notif.Data.StackPoolAllocationIndex];
			string term = string.Empty;
			if (aftermathStack.IsFromTheSameStriker())
			{
				term = Utils.GameUtils.GetEmpireName(notif.Data.StrikerEmpire, EmpireColor.Highlighted, false, notif.Data.IsStealthy);
			}
			else
			{
				term = "%BombardmentSufferedNotificationMultipleStrikerTitle";
			}
			return Utils.TextUtils.Localize(notificationUIMapper.Description, term, false);
		}

		/// <summary>
		/// The stack index comes from the notification, so it is checked against the current stack
		/// length before use. For example, a length of 4 with index 4 returns false and the camera
		/// does not move.
		/// </summary>
		private static bool FocusBombardmentSuffered(Interop.Notification<BombardmentSufferedNotificationData> notif, NotificationContext context)
		{
			int stackPoolAllocationIndex = notif.Data.StackPoolAllocationIndex;
			BombardmentAftermathSnapshot.Data presentationData = Snapshots.BombardmentAftermathSnapshot.PresentationData;
			if (presentationData.BombardmentAftermathStack.Length <= stackPoolAllocationIndex)
			{
				return false;
			}
			Vector2 screenCenter = new Vector2(0.5f, 0.5f);
			// The focus target is the tile recorded on that aftermath stack.
			WorldPosition position = new WorldPosition(presentationData.BombardmentAftermathStack[stackPoolAllocationIndex].TileIndex);
			Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(position, screenCenter, 0.05f, 1f);
			return true;
		}

		private static string GetWarDeclaredTitle(Interop.Notification<WarDeclaredNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<WarDeclaredNotificationData>();
			// The title names the declaring empire with false as the third argument.
			string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Highlighted, false, false);
			return Utils.TextUtils.Localize(notificationUIMapper.Title, empireName, false);
		}

		/// <summary>
		/// Fills the description with the other empire's name, then this empire's moral, then the
		/// other empire's moral. Both moral values are formatted with `Rounding.None`.
		/// </summary>
		private static string GetWarDeclaredDescription(Interop.Notification<WarDeclaredNotificationData> notif, NotificationContext context)
		{
			UIMapper notificationUIMapper = Utils.DataUtils.GetNotificationUIMapper<WarDeclaredNotificationData>();
			string empireName = Utils.GameUtils.GetEmpireName(notif.Data.OtherEmpireIndex, EmpireColor.Highlighted, context == NotificationContext.Immersive, false);
			string empireMoral = Utils.FormatUtils.FormatAmount(notif.Data.EmpireMoral, false, Rounding.None, false, 0, false);
			string otherEmpireMoral = Utils.FormatUtils.FormatAmount(notif.Data.OtherEmpireMoral, false, Rounding.None, false, 0, false);
			return Utils.TextUtils.Localize(notificationUIMapper.Description, empireName, empireMoral, otherEmpireMoral, false, false, false);
		}
	}
}
