/*
 * Decides on every refresh which in-game selection windows are visible, mostly from the type of
 * the current cursor. Refresh first runs a chain of guards that hide the whole group. Otherwise it
 * walks the group's windows and gives each recognised window type the result of its own predicate.
 * OnCursorChange keeps the cursor only when it offers a bombard preview and listens to that
 * cursor's change event, whose handler dirties the windows manager. ShouldShowBombardPreviewScreen
 * then reads that stored cursor rather than the shared data.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Windows;

namespace Cyrotor.Mercury.UI.Windows
{
	public class InGameSelectionGroup : WindowsGroup
	{
        /// <summary>
        /// Holds the current cursor only when it implements ICursorWithBombardPreview, otherwise
        /// null; it is the only cursor whose event this group is subscribed to.
        /// </summary>
        private ICursorWithBombardPreview cursorWithBombardPreview;

		/// <summary>
		/// Detaches from the previous cursor before replacing it, so a cursor that is no longer
		/// current cannot keep dirtying the manager; the as-cast gives null for other cursors,
		/// which leaves nothing subscribed.
		/// </summary>
		public override void OnCursorChange(global::Cyrotor.Mercury.Presentation.Cursor cursor)
		{
			base.OnCursorChange(cursor);
			if (cursorWithBombardPreview != null)
			{
				cursorWithBombardPreview.RequestBombardPreviewChanged -= CursorWithBombardPreview_RequestBombardPreviewChanged;
			}
			cursorWithBombardPreview = cursor as ICursorWithBombardPreview;
			if (cursorWithBombardPreview != null)
			{
				cursorWithBombardPreview.RequestBombardPreviewChanged += CursorWithBombardPreview_RequestBombardPreviewChanged;
			}
		}

		public override void Refresh(WindowsSharedData data)
		{
			base.Refresh(data);
			// Guards run in order and the first match hides every window and skips the per-window
			// pass. Leaving the game, the pause menu and full-screen windows hide instantly, while
			// a camera sequence or the end-game window use the default, non-instant hide.
			if (data.CurrentGameState != WindowsSharedData.GameState.InGame || !data.HasPresentationStarted)
			{
				HideAllWindows(instant: true);
				return;
			}
			if (global::Cyrotor.Framework.Services.GetService<IUIService>().IsCameraSequenceRunning)
			{
				HideAllWindows();
				return;
			}
			if (WindowsUtils.GetWindow<PauseMenuModalWindow>().Shown)
			{
				HideAllWindows(instant: true);
				return;
			}
			if (WindowsUtils.GetWindow<EndGameWindow>().Shown)
			{
				HideAllWindows();
				return;
			}
			if (data.AnyInGameFullScreenOpened)
			{
				HideAllWindows(instant: true);
				return;
			}
			// Each window is matched against the type chain in order and only the first matching
			// branch applies; a window of any unlisted type keeps whatever visibility it already
			// has.
			for (int i = 0; i < windows.Length; i++)
			{
				UIWindow window = windows[i];
				if (window is SettlementScreen)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowSettlementScreen(data));
				}
				else if (window is MinorFactionScreen)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowMinorFactionScreen(data));
				}
				else if (window is ArmyScreen)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowArmyScreen(data));
				}
				else if (window is SquadronScreen)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowSquadronScreen(data));
				}
				else if (window is BattleScreen)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowBattleScreen(data));
				}
				else if (window is BattleArmyScreen)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowBattleArmyScreen(data));
				}
				else if (window is BattleAftermathScreen)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowBattleAftermathScreen(data));
				}
				else if (window is BombardPreviewScreen)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowBombardPreviewScreen(data));
				}
				else if (window is BombardmentAftermathScreen)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowBombardmentAftermathScreen(data));
				}
				else if (window is DiplomaticBanner)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowDiplomaticBanner(data));
				}
				else if (window is DiplomaticScreen)
				{
					WindowsUtils.UpdateWindowVisibility(window, ShouldShowDiplomaticScreen(data));
				}
				else if (window is CultureInfluenceBombWindow)
				{
					// This window has no predicate of its own and is shown exactly while the
					// cursor is a CulturalAffinityAbilitySocietyCursor.
					WindowsUtils.UpdateWindowVisibility(window, data.CurrentCursor is CulturalAffinityAbilitySocietyCursor);
				}
			}
		}

		/// <summary>
		/// A TerritoryAttachmentCursor is enough on its own. A SettlementCursor shows the screen
		/// only when its GUID resolves to a snapshot index whose empire is a major empire; an
		/// unresolved GUID gives false.
		/// </summary>
		private bool ShouldShowSettlementScreen(WindowsSharedData data)
		{
			if (data.CurrentCursor is TerritoryAttachmentCursor)
			{
				return true;
			}
			if (!(data.CurrentCursor is SettlementCursor settlementCursor))
			{
				return false;
			}
			if (Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(settlementCursor.SettlementGUID, out var index) && Utils.GameUtils.IsMajorEmpire(Snapshots.GameSnapshot.PresentationData.SettlementInfo[index].EmpireIndex))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same lookup as ShouldShowSettlementScreen with the minor-empire test, so for a resolved
		/// settlement its owner decides which of the two screens opens.
		/// </summary>
		private bool ShouldShowMinorFactionScreen(WindowsSharedData data)
		{
			if (!(data.CurrentCursor is SettlementCursor settlementCursor))
			{
				return false;
			}
			if (Snapshots.GameSnapshot.PresentationData.TryGetIndexForSettlement(settlementCursor.SettlementGUID, out var index) && Utils.GameUtils.IsMinorEmpire(Snapshots.GameSnapshot.PresentationData.SettlementInfo[index].EmpireIndex))
			{
				return true;
			}
			return false;
		}

		private bool ShouldShowArmyScreen(WindowsSharedData data)
		{
			return data.CurrentCursor is BaseArmyCursor;
		}

		private bool ShouldShowSquadronScreen(WindowsSharedData data)
		{
			return data.CurrentCursor is BaseSquadronCursor;
		}

		private bool ShouldShowBattleScreen(WindowsSharedData data)
		{
			if (data.CurrentCursor is BattleReportCursor battleReportCursor && battleReportCursor.Battle != null)
			{
				return battleReportCursor.BattleGuid.IsValid;
			}
			return false;
		}

		/// <summary>
		/// Reads BattleScreen's Shown state at the moment it is checked, so this panel follows the
		/// battle screen rather than the cursor.
		/// </summary>
		private bool ShouldShowBattleArmyScreen(WindowsSharedData data)
		{
			return WindowsUtils.GetWindow<BattleScreen>().Shown;
		}

		/// <summary>
		/// Only with a DefaultCursor: the pins window's battle aftermath subset must have a valid
		/// selected GUID. If the pins window or subset is absent, the ?. chain leaves null and the
		/// result is false.
		/// </summary>
		private bool ShouldShowBattleAftermathScreen(WindowsSharedData data)
		{
			if (data.CurrentCursor is DefaultCursor)
			{
				BattleAftermathPinsSubset battleAftermathPinsSubset = WindowsUtils.GetWindow<PinsWindow>()?.GetPinsSubset<BattleAftermathPinsSubset>();
				if (battleAftermathPinsSubset == null)
				{
					battleAftermathPinsSubset = null;
				}
				if (battleAftermathPinsSubset != null)
				{
					return battleAftermathPinsSubset.SelectedBattleAftermathGuid.IsValid;
				}
			}
			return false;
		}

        /// <summary>
        /// Hidden while a BaseDiplomaticCursor is active, which is exactly when
        /// ShouldShowDiplomaticScreen is true, so banner and diplomatic screen are never requested
        /// together.
        /// </summary>
        private bool ShouldShowDiplomaticBanner(WindowsSharedData data)
		{
			if (!data.HasPresentationStarted)
			{
				return false;
			}
			if (!ScenarioUtils.IsDiplomacyEnabled)
			{
				return false;
			}
			if (data.CurrentCursor is BaseDiplomaticCursor)
			{
				return false;
			}
			if (data.CurrentCursor is BattleReportCursor)
			{
				return false;
			}
			if (data.AnyInGameFullScreenOpened)
			{
				return false;
			}
			return true;
		}

		private bool ShouldShowDiplomaticScreen(WindowsSharedData data)
		{
			return data.CurrentCursor is BaseDiplomaticCursor;
		}

		/// <summary>
		/// Uses the field set in OnCursorChange; with no such cursor the screen is hidden,
		/// otherwise it follows the validity of the cursor's current preview info.
		/// </summary>
		private bool ShouldShowBombardPreviewScreen(WindowsSharedData data)
		{
			if (cursorWithBombardPreview != null)
			{
				return cursorWithBombardPreview.BombardPreviewInfo.IsValid;
			}
			return false;
		}

		/// <summary>
		/// Same pins lookup as the battle aftermath case, but the selection is a pool allocation
		/// index: 0 or above means a bombardment aftermath is selected, a negative value means
		/// none.
		/// </summary>
		private bool ShouldShowBombardmentAftermathScreen(WindowsSharedData data)
		{
			if (data.CurrentCursor is DefaultCursor)
			{
				BombardmentAftermathPinsSubset bombardmentAftermathPinsSubset = WindowsUtils.GetWindow<PinsWindow>()?.GetPinsSubset<BombardmentAftermathPinsSubset>();
				if (bombardmentAftermathPinsSubset == null)
				{
					bombardmentAftermathPinsSubset = null;
				}
				BombardmentAftermathPinsSubset bombardmentAftermathPinsSubset2 = bombardmentAftermathPinsSubset;
				if (bombardmentAftermathPinsSubset2 != null)
				{
					return bombardmentAftermathPinsSubset2.SelectedBombardmentAftermathStackPoolAllocationIndex >= 0;
				}
			}
			return false;
		}

		/// <summary>
		/// The event argument is not read; once the manager is dirtied, visibility is recomputed
		/// from the cursor's own BombardPreviewInfo.
		/// </summary>
		private void CursorWithBombardPreview_RequestBombardPreviewChanged(BombardPreviewInfo bombardPreviewInfo)
		{
			WindowsManager.Instance.Dirtyfy();
		}

	}
}
