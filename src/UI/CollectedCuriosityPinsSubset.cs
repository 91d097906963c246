/*
 * Pins curiosities that have a non-hidden "curiosity collected" notification. RefreshNotifGuids
 * rebuilds a map from collectible GUID to notification id out of the notification banner snapshot
 * on activation and on every snapshot change, and IsDataRelevant shows only GUIDs that are in that
 * map and not pending. MarkCuriosityAsCollected adds a GUID to the pending set, posts orders
 * marking its notification read and hidden, and forces a data refresh so the pin drops out. Once
 * the snapshot shows the notification hidden, the rebuild removes the GUID from the pending set.
 */
using System.Collections;
using System.Collections.Generic;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    [System.Serializable]
    public class CollectedCuriosityPinsSubset : AbstractCuriosityPinsSubset
    {
        /// <summary>
        /// Holds only curiosities whose collected notification is neither hidden nor pending;
        /// rebuilt by RefreshNotifGuids.
        /// </summary>
        private Dictionary<SimulationEntityGUID, int> collectibleGuidToNotificationId = new Dictionary<SimulationEntityGUID, int>();
        /// <summary>
        /// GUIDs held back between a collection request and the snapshot reporting their
        /// notification as hidden.
        /// </summary>
        private HashSet<SimulationEntityGUID> pendingCollectibles = new HashSet<SimulationEntityGUID>();

        public override IEnumerator OnPresentationStarted()
        {
            yield return base.OnPresentationStarted();

            Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationDataChanged += this.NotificationBannerSnapshot_PresentationDataChanged;
        }

        public override void OnPresentationShuttingDown()
        {
            Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationDataChanged -= this.NotificationBannerSnapshot_PresentationDataChanged;

            base.OnPresentationShuttingDown();
        }

        internal void MarkCuriosityAsCollected(SimulationEntityGUID collectibleGuid)
        {
            pendingCollectibles.Add(collectibleGuid);

            // In case the curiosity notif hasn't expired yet.
            int notifId = -1;
            // Without an entry, for example once the notification is hidden, no orders are posted;
            // the GUID still becomes pending and data is refreshed.
            if (this.collectibleGuidToNotificationId.TryGetValue(collectibleGuid, out notifId))
            {
                int index = Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationData.IndexOf(notifId);

                // The current flags are read so that Hidden is added to them rather than replacing
                // them.
                Cyrotor.Mercury.Interop.Notification notif = Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[index];

                // Mark notif as read.
                SandboxManager.PostOrder(new OrderChangeNotificationStatus()
                {
                    NotificationId = notifId,
                    NewStatus = NotificationStatus.Read,
                });

                // Mark notif hidden.
                SandboxManager.PostOrder(new OrderChangeNotificationFlags()
                {
                    NotificationId = notifId,
                    NewNotificationFlags = notif.NotificationFlags | NotificationFlags.Hidden,
                });
            }

            DirtyfyForceData();
        }

        protected override bool IsReadyForActivation()
        {
            // Also waits for the notification banner snapshot, because activation rebuilds the map
            // from it.
            return base.IsReadyForActivation() && Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.HasBeenRefreshedSinceStarted;
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // No need to refresh guids notifications when releasing, since
            //  pins of curiosities will self release when sim dies.
            this.RefreshNotifGuids();
        }

        protected override bool IsDataRelevant(int dataIndex)
        {
            SimulationEntityGUID collectibleGuid = GetData(dataIndex).SimulationEntityGUID;

            // Not rendering invalid notifs (ie: entities not collected yet).
            if (!this.collectibleGuidToNotificationId.ContainsKey(collectibleGuid))
                return false;

            // Not rendering pending collectibles (mid-animation transition).
            if (pendingCollectibles.Contains(collectibleGuid))
                return false;

            return true;
        }

        private void RefreshNotifGuids()
        {
            List<Cyrotor.Mercury.Interop.Notification> notifications = Cyrotor.Mercury.Interop.Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
            int count = notifications.Count;

            // Cleared first so that notifications no longer in the snapshot drop out of the map.
            collectibleGuidToNotificationId.Clear();
            for (int i = 0; i < count; i++)
            {
                Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.CuriosityCollectedNotificationData> notification = notifications[i] as Cyrotor.Mercury.Interop.Notification<Cyrotor.Mercury.Interop.CuriosityCollectedNotificationData>;

                if (notification != null)
                {
                    SimulationEntityGUID collectibleGuid = notification.Data.CuriosityGUID;
                    bool isValid = true;

                    // Will reject curiosity if the associated notif is hidden.
                    if ((notification.NotificationFlags & NotificationFlags.Hidden) != 0)
                    {
                        // A hidden notification ends the pending state of its curiosity, so the
                        // GUID leaves the pending set here.
                        isValid = false;
                        pendingCollectibles.Remove(collectibleGuid);
                    }
                    // Or if the curiosity is in pendingCollectables.
                    else if (pendingCollectibles.Contains(collectibleGuid))
                    {
                        isValid = false;
                    }

                    if (isValid)
                    {
                        // Add throws on a duplicate key, so each curiosity is expected to have at
                        // most one non-hidden, non-pending notification.
                        collectibleGuidToNotificationId.Add(collectibleGuid, notification.NotificationId);
                    }
                }
            }
        }

        private void NotificationBannerSnapshot_PresentationDataChanged()
        {
            // The map is rebuilt before the forced refresh so that IsDataRelevant reads the new
            // entries.
            this.RefreshNotifGuids();
            this.DirtyfyForceData();
        }
    }
}
