/*
 * Raises a mandatory action while any unlocked-faction-evolution notification or reminder in the
 * banner is not read. Activation requests an extraordinary display in the immersive window.
 * Acknowledge posts a read-status order for each such notification; because the change goes
 * through the sandbox, RefreshData keeps returning true until the banner snapshot reflects it and
 * triggers Refresh.
 */
using Cyrotor;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System;

namespace Cyrotor.Mercury.UI
{
    public class MandatoryUnlockedFactionEvolution : Mandatory
    {
        public override int Priority => 98;

        public override IIntrusiveWindow GetIntrusiveWindow()
        {
            return WindowsUtils.GetWindow<UnlockedFactionEvolutionImmersiveWindow>();
        }

        public override void Activate()
        {
            RequestExtraordinaryDisplay(false);
        }

        public void Acknowledge()
        {
            var notifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
            // Every matching notification gets an order, whatever its current status.
            for (int count = notifications.Count, index = 0; index < count; index++)
            {
                Notification notification = notifications[index];
                if (notification is Notification<UnlockedFactionEvolutionNotificationData> || notification is Notification<UnlockedFactionEvolutionReminderNotificationData>)
                {
                    // The status is changed by posting an order rather than editing the
                    // notification here, so the banner only updates once the order is processed.
                    SandboxManager.PostOrder(new OrderChangeNotificationStatus()
                    {
                        NotificationId = notification.NotificationId,
                        NewStatus = NotificationStatus.Read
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
            var notifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
            // The !hasNotification test ends the loop at the first unread match.
            for (int count = notifications.Count, index = 0; !hasNotification && index < count; index++)
            {
                Notification notification = notifications[index];
                if (notification.NotificationStatus != NotificationStatus.Read)
                {
                    // A non-read notification of any other type leaves hasNotification false and
                    // the scan continues.
                    hasNotification = notification is Notification<UnlockedFactionEvolutionNotificationData> || notification is Notification<UnlockedFactionEvolutionReminderNotificationData>;
                }
            }
            return hasNotification;
        }
    }
}
