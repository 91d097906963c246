/*
 * Collects banner notifications for narrative events that are not read, have a valid entity GUID
 * and are not flagged intrusive. Activation requests an extraordinary display of one of them in
 * the narrative window, cycling through them on repeated activation. RefreshData rebuilds the ID
 * list on every banner change. It skips events whose definition is unknown, and civics-category
 * events while civics are disabled. currentNotificationId is the cycle position shared by
 * Activate, GetPicto and RequestExtraordinaryDisplay. NarratorData pairs an entry type with a
 * name, and an Undefined type marks it invalid.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public struct NarratorData
    {
        public NarratorEntryType EntryType;

        public StaticString Name;

        public bool IsValid => EntryType != NarratorEntryType.Undefined;

        /// <summary>
        /// Sentinel with EntryType Undefined, so its IsValid is false.
        /// </summary>
        public static readonly NarratorData Invalid = new NarratorData
        {
            EntryType = NarratorEntryType.Undefined
        };
    }

    public class MandatoryNarrativeEventUnread : Mandatory
    {
        /// <summary>
        /// Notification IDs in banner order, cleared and refilled by each RefreshData.
        /// </summary>
        private List<int> narrativeEventNotificationIds = new List<int>();

        /// <summary>
        /// ID last sent for display; -1 until the first request, and ComputeNextIndex then starts
        /// at the first entry.
        /// </summary>
        private int currentNotificationId = -1;

        public int NotificationId => currentNotificationId;

        public override int Priority => 70;

        public override bool AutoDisplayExtraordinary
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// An unknown ID triggers one Refresh and a retry, covering a notification that arrived
        /// before the list was rebuilt; if it is still absent, nothing is shown.
        /// </summary>
        public void Activate(int notificationId)
        {
            if (!narrativeEventNotificationIds.Contains(notificationId))
            {
                Refresh();
                if (!narrativeEventNotificationIds.Contains(notificationId))
                {
                    return;
                }
            }
            RequestExtraordinaryDisplay(notificationId);
        }

        public override void Activate()
        {
            // An empty list also gets one Refresh before giving up.
            if (narrativeEventNotificationIds.Count == 0)
            {
                Refresh();
                if (narrativeEventNotificationIds.Count == 0)
                {
                    return;
                }
            }
            // Picks the entry after the one currently shown, wrapping to the start.
            int index = ComputeNextIndex();
            RequestExtraordinaryDisplay(narrativeEventNotificationIds[index]);
        }

        public override UITexture GetPicto()
        {
            // Uses the same next index as Activate, so the icon matches the event that would open
            // next.
            int nextIndex = ComputeNextIndex();
            int notificationId = narrativeEventNotificationIds[nextIndex];
            int index = Snapshots.NotificationBannerSnapshot.PresentationData.IndexOf(notificationId);
            Notification<NarrativeEventNotificationData> data = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[index] as Notification<NarrativeEventNotificationData>;
            NarrativeEventDefinition value = Databases.GetDatabase<NarrativeEventDefinition>(false).GetValue(data.Data.NarrativeEventDefinitionName);
            NarrativeEventCategoryDefinition narrativeEventCategoryDefinition = value?.Category.GetDatatableElement<NarrativeEventCategoryDefinition>();
            // The category's picto is used when defined; otherwise the base icon is returned.
            if (narrativeEventCategoryDefinition.Picto.IsDefined)
            {
                return narrativeEventCategoryDefinition.Picto;
            }
            return base.GetPicto();
        }

        public override int GetCount()
        {
            return this.narrativeEventNotificationIds.Count;
        }

        public override IIntrusiveWindow GetIntrusiveWindow()
        {
            return WindowsUtils.GetWindow<NarrativeWindow>();
        }

        protected override void RegisterSnapshot()
        {
            Snapshots.NotificationBannerSnapshot.PresentationDataChanged += Refresh;
        }

        protected override void UnregisterSnapshot()
        {
            Snapshots.NotificationBannerSnapshot.PresentationDataChanged -= Refresh;
        }

        protected sealed override bool RefreshData()
        {
            narrativeEventNotificationIds.Clear();
            // Read once per refresh and applied to every notification in the loop.
            bool areCivicsEnabled = ScenarioUtils.AreCivicsEnabled;
            IDatabase<NarrativeEventDefinition> database = Databases.GetDatabase<NarrativeEventDefinition>(false);
            List<Notification> notifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;
            int count = notifications.Count;
            for (int index = 0; index < count; index++)
            {
                Notification<NarrativeEventNotificationData> notification = notifications[index] as Notification<NarrativeEventNotificationData>;
                // Keeps notifications whose status is anything but Read, whose entity GUID is
                // valid and whose flags lack Intrusive.
                if (notification != null && notification.NotificationStatus != NotificationStatus.Read && notification.Data.SimulationEntityGUID.IsValid && (notification.NotificationFlags & Notification.Flags.Intrusive) == 0)
                {
                    NarrativeEventDefinition value = database.GetValue(notification.Data.NarrativeEventDefinitionName);
                    if (value == null)
                    {
                        Diagnostics.LogWarning($"Unknown NarrativeEventDefinition '{notification.Data.NarrativeEventDefinitionName}' found in NarrativeEventNotificationData");
                    }
                    else
                    {
                        // Civics-category events are kept only when civics are enabled; otherwise
                        // they are logged as an error and left out.
                        if (!(!areCivicsEnabled && value.Category.ElementName == NarrativeEventCategoryDefinition.CivicsCategoryName))
                        {
                            narrativeEventNotificationIds.Add(notification.NotificationId);
                            // continue skips the error log below for kept events.
                            continue;
                        }
                        Diagnostics.LogError($"The civics unlock event '{value.Name}' has been triggered but the 'civics' feature is disabled by the current scenario.");
                    }
                }
            }
            return narrativeEventNotificationIds.Count > 0;
        }

        private int ComputeNextIndex()
        {
            // With IDs [12, 15, 20]: current 15 gives index 1 and next 2 (20); current 20 gives (2
            // + 1) % 3 = 0 (12); a current ID no longer listed gives -1 and next 0.
            int currentNotificationIndex = currentNotificationId >= 0 ? narrativeEventNotificationIds.IndexOf(currentNotificationId) : -1;
            int nextIndex = (currentNotificationIndex + 1) % narrativeEventNotificationIds.Count;
            return nextIndex;
        }

        private void RequestExtraordinaryDisplay(int notificationId)
        {
            // The same notification is re-requested only when the narrative window is hidden, so
            // the event already on screen is not requested again.
            if (currentNotificationId != notificationId || GetIntrusiveWindow().Window.Hidden)
            {
                currentNotificationId = notificationId;
                RequestExtraordinaryDisplay();
            }
        }
    }
}
