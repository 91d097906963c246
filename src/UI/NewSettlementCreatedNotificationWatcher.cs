/*
 * Scans the notification banner for new-settlement notifications and tries to move the cursor onto
 * each new settlement, but only while an army cursor is on the notification's initiator. When the
 * settlement is not yet in the game snapshot, it keeps the two GUIDs and subscribes to snapshot
 * changes, retrying whenever the settlement info frame moves on. A Checked status order is posted
 * for every notification that gets past the status and initiator checks, whether or not the focus
 * succeeds. Shutdown clears the pending GUIDs and the frame and unsubscribes.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public class NewSettlementCreatedNotificationWatcher
	{
		private SimulationEntityGUID currentInitiatorGUIDToFocus;

		private SimulationEntityGUID currentSettlementGUIDToFocus;

		/// <summary>
		/// Last SettlementInfo frame seen by the change callback; -1 until one has been seen.
		/// </summary>
		private int settlementInfoFrame = -1;

		public void OnPresentationStarted()
		{
		}

		public void OnPresentationShuttingDown()
		{
			currentInitiatorGUIDToFocus = SimulationEntityGUID.Zero;
			currentSettlementGUIDToFocus = SimulationEntityGUID.Zero;
			settlementInfoFrame = -1;

			// Deregistering the delegates
			Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
		}

		public void Refresh()
		{
			int count = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications.Count;
			// Every matching notification is processed in list order, so a later one overwrites
			// the GUIDs that an earlier one left pending.
			for (int i = 0; i < count; i++)
			{
				Notification<NewSettlementCreatedNotificationData> notification = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[i] as Notification<NewSettlementCreatedNotificationData>;
				if (notification != null)
				{
					SetAsCurrentNotification(notification);
				}
			}
		}

		private void SetAsCurrentNotification(Notification<NewSettlementCreatedNotificationData> notification)
		{
			if (notification == null)
				return;

			// Only notifications whose status is still Unknown are handled; one that already has a
			// status is not refocused.
			if (notification.NotificationStatus != NotificationStatus.Unknown)
				return;

			if (!notification.Data.InitiatorGUID.IsValid)
				return;

			// remove previous delegate for the GameSnapshot
			if (currentSettlementGUIDToFocus.IsValid)
			{
				// Removing the handler before it may be added again keeps at most one
				// subscription, because C# events add a handler once per +=.
				Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
			}

			// Saving the GUIDs
			currentInitiatorGUIDToFocus = notification.Data.InitiatorGUID;
			currentSettlementGUIDToFocus = notification.Data.SettlementGUID;

			// Try to change the cursor to the settlement 
			if (!TryToFocusCurrentNotification())
			{
				// If there's no settlement at the moment, we'll wait for it to appear
				Snapshots.GameSnapshot.PresentationDataChanged += GameSnapshot_PresentationDataChanged;
			}

			// Notify the server that the notification as been checked
			SandboxManager.PostOrder(new OrderChangeNotificationStatus
			{
				NotificationId = notification.NotificationId,
				NewStatus = NotificationStatus.Checked
			});
		}

		private bool TryToFocusCurrentNotification()
		{
			if (!currentInitiatorGUIDToFocus.IsValid || !currentSettlementGUIDToFocus.IsValid)
				return false;

			// A negative index means the settlement is not in the snapshot yet; the GUIDs are kept
			// so the change callback can retry.
			int settlementIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement(currentSettlementGUIDToFocus);

			if (settlementIndex < 0)
				return false;

			ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementIndex];

			if (IsSettlementValidForSelection(ref settlementInfo))
			{
				// Focus only happens while the selected cursor is the army whose GUID matches the
				// initiator.
				if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor currentCursor && currentCursor.EntityGUID == currentInitiatorGUIDToFocus)
				{
					FocusCurrentNotification();
					return true;
				}
			}

			// The settlement exists but cannot be focused, so the pending request is dropped and
			// later retries return early.
			currentInitiatorGUIDToFocus = SimulationEntityGUID.Zero;
			currentSettlementGUIDToFocus = SimulationEntityGUID.Zero;

			return false;
		}

		private void FocusCurrentNotification()
		{
			// After the switch, the pending state is cleared and the handler removed, so each
			// request focuses at most once.
			Presentation.Presentation.PresentationCursorController.ChangeToSettlementCursor(currentSettlementGUIDToFocus);
			currentInitiatorGUIDToFocus = SimulationEntityGUID.Zero;
			currentSettlementGUIDToFocus = SimulationEntityGUID.Zero;
			// remove previous delegate for the GameSnapshot
			Snapshots.GameSnapshot.PresentationDataChanged -= GameSnapshot_PresentationDataChanged;
		}

		/// <summary>
		/// The only test is that the settlement's empire index matches the local empire.
		/// </summary>
		private bool IsSettlementValidForSelection(ref SettlementInfo settlementInfo)
		{
			// First, check if the settlement belongs to the local user
			if (settlementInfo.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
				return false;

			return true;
		}

		private void GameSnapshot_PresentationDataChanged()
		{
			// One settlement has been added, perhaps it the one of  notification
			if (Snapshots.GameSnapshot.PresentationData.SettlementInfo.Frame == settlementInfoFrame)
				return;

			settlementInfoFrame = Snapshots.GameSnapshot.PresentationData.SettlementInfo.Frame;

			TryToFocusCurrentNotification();
		}
	}
}
