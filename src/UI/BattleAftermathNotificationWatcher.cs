/*
 * Remembers the battle whose report was open when it ended, then selects that battle's aftermath
 * pin once the player is back on the default cursor and an unread aftermath notification for it is
 * in the banner. OnCursorChange moves the SelectedBattleEnded subscription onto the current battle
 * report cursor. The handler stores that cursor's battle GUID only when the local empire took
 * part. Refresh scans the banner and stops at the first match, which asks the pins subset to
 * select the aftermath and clears the stored GUID, so each ended battle is selected at most once.
 * OnPresentationStarted has to run before a Refresh that selects, because it fetches the pins
 * subset that SelectAftermath uses.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using PresentationBattleRole = Cyrotor.Mercury.Interop.BattleGroupRoleType;

namespace Cyrotor.Mercury.UI
{
    public class BattleAftermathNotificationWatcher
    {
        /// <summary>
        /// Fetched from the pins window in OnPresentationStarted and set to null on shutdown;
        /// SelectAftermath uses it without a null check.
        /// </summary>
        private BattleAftermathPinsSubset battleAftermathPinsSubset;

        /// <summary>
        /// Battle whose aftermath is waiting to be selected; Zero is not IsValid, and in that state
        /// Refresh returns at once.
        /// </summary>
        private SimulationEntityGUID previouslySelectedBattleGUID = SimulationEntityGUID.Zero;

        /// <summary>
        /// Cursor this watcher is subscribed to, kept so the handler can be removed from it when
        /// the cursor changes.
        /// </summary>
        private BattleReportCursor battleReportCursor;

        public void OnPresentationStarted()
        {
            battleAftermathPinsSubset = WindowsUtils.GetWindow<PinsWindow>().GetPinsSubset<BattleAftermathPinsSubset>();
        }

        public void OnPresentationShuttingDown()
        {
            previouslySelectedBattleGUID = SimulationEntityGUID.Zero;
            battleAftermathPinsSubset = null;
        }

        public void OnCursorChange(Cursor cursor)
        {
            // Unsubscribing from the old cursor first stops a replaced battle report cursor from
            // still writing the pending GUID.
            if (battleReportCursor != null)
            {
                battleReportCursor.SelectedBattleEnded -= BattleReportCursor_SelectedBattleEnded;
            }
            // Any other cursor type leaves this null, so no subscription remains until a battle
            // report cursor is set again.
            battleReportCursor = (cursor as BattleReportCursor);
            if (battleReportCursor != null)
            {
                battleReportCursor.SelectedBattleEnded += BattleReportCursor_SelectedBattleEnded;
                // Opening a battle report drops any aftermath still pending from an earlier
                // battle.
                previouslySelectedBattleGUID = SimulationEntityGUID.Zero;
            }
        }

        public void Refresh()
        {
            if (!previouslySelectedBattleGUID.IsValid)
            {
                return;
            }
			// While any cursor other than the default one is active, the pending GUID is kept for
			// a later Refresh.
			if (!(Presentation.Presentation.PresentationCursorController.CurrentCursor is DefaultCursor))
			{
				return;
			}
            int count = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications.Count;
            for (int i = 0; i < count; i++)
            {
                Notification<BattleAftermathNotificationData> notification = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[i] as Notification<BattleAftermathNotificationData>;
                // Stops at the first success; the pending GUID is cleared by then, so later
                // notifications could not match anyway.
                if (notification != null && TryToSelectBattleAftermath(notification))
                {
                    break;
                }
            }
        }

        private bool TryToSelectBattleAftermath(Notification<BattleAftermathNotificationData> notification)
        {
            if (notification == null)
            {
                return false;
            }
            // Any status other than Unread is skipped, so an aftermath the player has already seen
            // is never auto-selected.
            if (notification.NotificationStatus != NotificationStatus.Unread)
            {
                return false;
            }
            // Taken by ref so the struct is read in place inside the notification data.
            ref BattleAftermathInfo battleAftermathInfo = ref notification.Data.BattleAftermathInfo;
            if (!battleAftermathInfo.BattleGUID.IsValid)
            {
                return false;
            }
            if (IsBattleAftermathValidForSelection(ref battleAftermathInfo))
            {
                SelectAftermath();
                return true;
            }
            return false;
        }

        private void SelectAftermath()
        {
            // The stored GUID equals this notification's battle GUID here, because
            // IsBattleAftermathValidForSelection just compared them.
            battleAftermathPinsSubset.SelectBattleAftermath(previouslySelectedBattleGUID);
            // Clearing the GUID makes the selection one-shot; Refresh does nothing until another
            // battle ends.
            previouslySelectedBattleGUID = SimulationEntityGUID.Zero;
        }

        private bool IsBattleAftermathValidForSelection(ref BattleAftermathInfo battleAftermathInfo)
        {
            return battleAftermathInfo.BattleGUID == previouslySelectedBattleGUID;
        }

        private void BattleReportCursor_SelectedBattleEnded(PresentationBattle presentationBattle)
        {
            // A battle in which the local empire has no role leaves nothing pending and also
            // cancels any earlier pending battle.
            if (presentationBattle.GetRoleFor(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex) != PresentationBattleRole.None)
            {
                // The GUID comes from the cursor's BattleGuid rather than from the
                // presentationBattle argument.
                previouslySelectedBattleGUID = battleReportCursor.BattleGuid;
            }
            else
            {
                previouslySelectedBattleGUID = SimulationEntityGUID.Zero;
            }
        }
    }
}
