/*
 * Signals an unacknowledged state-share-complete notification, and on activation shows the
 * end-of-state-share window as an intrusive display. RefreshData runs on every notification-banner
 * change. Acknowledge posts orders that mark those notifications acknowledged. Once the banner
 * snapshot lists them as Acknowledged, RefreshData returns false.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Notification = Cyrotor.Mercury.Interop.Notification;

namespace Cyrotor.Mercury.UI
{
	public class MandatoryEndOfStateShare : Mandatory
	{
		public override int Priority => 0;

		public override IIntrusiveWindow GetIntrusiveWindow()
		{
			return WindowsUtils.GetWindow<EndOfStateShareWindow>();
		}


		public override void Activate()
		{
			RequestExtraordinaryDisplay();
        }

		public void Acknowledge()
		{
			System.Collections.Generic.List<Notification> list = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
			int i = 0;

			for (int length = list.Count; i < length; i++)
			{
				// Posts one order for each state-share notification in the list, whatever its
				// current status, including ones already acknowledged.
				if (list[i] is Notification<Cyrotor.Mercury.StateShare.StateShareCompleteNotificationData> mgt)
				{
					SandboxManager.PostOrder(new OrderChangeNotificationStatus
					{
						NotificationId = mgt.NotificationId,
						NewStatus = NotificationStatus.Acknowledged,
					});
				}
			}
		}

		protected override void RegisterSnapshot()
		{
			Snapshots.NotificationBannerSnapshot.PresentationDataChanged += Refresh;
		}

		protected override void UnregisterSnapshot()
		{
			Snapshots.NotificationBannerSnapshot.PresentationDataChanged -= Refresh;
		}

		protected override bool RefreshData()
		{
			bool hasNotification = false;

			System.Collections.Generic.List<Notification> list = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
			int i = 0;

			// The loop stops at the first unacknowledged state-share notification. Acknowledged
			// entries are passed over, and other types leave the flag false.
			for (int length = list.Count; hasNotification == false && i < length; i++)
			{
				Notification notification = list[i];

				if (notification.NotificationStatus != NotificationStatus.Acknowledged)
				{
					hasNotification = notification is Notification<Cyrotor.Mercury.StateShare.StateShareCompleteNotificationData>;
				}
			}

			return hasNotification;
		}
	}
}
