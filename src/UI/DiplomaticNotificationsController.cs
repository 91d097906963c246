/*
 * Works out, for each other major empire and each diplomatic screen mode, the strongest diplomatic
 * notification type to show, and raises Refreshed when any of those values change. A static table
 * holds one Policy per DiplomaticScreenMode. One delegate maps a notification to the empire it
 * concerns, or -1; the other reports whether a pending mandatory concerns that empire.
 * OnPresentationStarted sizes the per-empire State array and subscribes to notification banner
 * changes. Each Refresh, whether it comes from that event, from the mandatories listener or from a
 * local empire change, rebuilds the current values from scratch and compares them with the values
 * committed last time.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;

using System;
using System.Collections.ObjectModel;

using UnityEngine;


namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class DiplomaticNotificationsController : IDiplomaticNotificationsController, IMandatoriesListener
    {
        /// <summary>
        /// Per-empire record that keeps the current value for each mode next to the value committed
        /// by the last Refresh. The arrays are reference fields, so a copied State still writes
        /// into the same arrays; the controller still reaches entries by ref.
        /// </summary>
        private struct State
        {
            public readonly int NumberOfModes;
            public readonly DiplomaticNotificationType[] NotificationTypePerMode;
            public readonly DiplomaticNotificationType[] PreviousNotificationTypePerMode;

            public State(int numberOfModes)
            {
                NumberOfModes = numberOfModes;
                NotificationTypePerMode = new DiplomaticNotificationType[numberOfModes];
                PreviousNotificationTypePerMode = new DiplomaticNotificationType[numberOfModes];
            }

            /// <summary>
            /// Resets every current entry to the enum's default (zero) value. Previous values are
            /// left alone so AnyChange can still compare against them.
            /// </summary>
            public void ClearCurrentTypes() => Array.Clear(NotificationTypePerMode, 0, NumberOfModes);

            /// <summary>
            /// Returns true at the first mode that differs between current and previous. For
            /// example, current [Info, Urgent] against previous [Info, Info] returns true at the
            /// second mode.
            /// </summary>
            public bool AnyChange()
            {
                for (int mode = NumberOfModes, i = 0; i < mode; i++)
                {
                    if (NotificationTypePerMode[i] != PreviousNotificationTypePerMode[i])
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Makes the current values the new baseline, so the next AnyChange reports only
            /// differences produced after this call.
            /// </summary>
            public void CommitChanges() => Array.Copy(NotificationTypePerMode, PreviousNotificationTypePerMode, NumberOfModes);
        }

        /// <summary>
        /// Pair of delegates describing one screen mode. A mode that gets no entry in the static
        /// constructor keeps a default Policy whose delegates are null. Callers use
        /// null-conditional invocation, so such a mode counts as not relevant (-1) and as having no
        /// active mandatory (false).
        /// </summary>
        private struct Policy
        {
            // Tell us if any mandatory of the given otherEmpireIndex active
            public Func<int, IMandatoriesController, bool> AnyActiveMandatory;
            // Tell us for which empire the notification is relevant
            public Func<Notification, int> IsNotificationRelevant;
        }

        /// <summary>
        /// Indexed by (int)DiplomaticScreenMode, which requires the enum values to run from 0 to
        /// NumberOfModes - 1.
        /// </summary>
        private static readonly Policy[] AllPoliciesPerDiplomaticScreenMode;

        /// <summary>
        /// Builds the policy table once. NumberOfModes is assigned here before it is used as the
        /// array size, and only the five modes below get delegates.
        /// </summary>
        static DiplomaticNotificationsController()
        {
            NumberOfModes = Enum.GetValues(typeof(DiplomaticScreenMode)).Length;
            AllPoliciesPerDiplomaticScreenMode = new Policy[NumberOfModes];

            // Mood messages never escalate to Urgent through mandatories. Mood message
            // notifications map to their OtherEmpireIndex. Diplomatic reactions count only when
            // aimed at the local empire, and are then attributed to the empire that initiated
            // them.
            AllPoliciesPerDiplomaticScreenMode[(int)DiplomaticScreenMode.MoodMessages] = new Policy
            {
                AnyActiveMandatory = (otherEmpireIndex, mandatories) => false,
                IsNotificationRelevant = (notif) =>
                {
                    if (notif is Notification<MoodMessageNotificationData> moodMessageNotificationData)
                    {
                        return moodMessageNotificationData.Data.OtherEmpireIndex;
                    }

                    if (notif is Notification<DiplomaticReactionNotificationData> diplomaticReactionNotificationData)
                    {
                        if (diplomaticReactionNotificationData.Data.OtherEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
                        {
                            return -1;
                        }

                        return diplomaticReactionNotificationData.Data.InitiatorEmpireIndex;
                    }

                    return -1;
                }
            };

            // Main mode turns Urgent when the pending-proposition mandatory is active for that
            // empire. State changes and justified war availability map to their OtherEmpireIndex.
            AllPoliciesPerDiplomaticScreenMode[(int)DiplomaticScreenMode.Main] = new Policy
            {
                AnyActiveMandatory = (otherEmpireIndex, mandatories) =>
                {
                    var mandatory = mandatories.FindMandatory<MandatoryDiplomaticPropositionPending>();

                    if (mandatory != null &&
                        mandatory.IsActive &&
                        (mandatory.GetPendingPropositions(otherEmpireIndex) & MandatoryDiplomaticPropositionPending.RelationsPropositions) != 0)
                    {
                        return true;
                    }

                    return false;
                },
                IsNotificationRelevant = (notif) =>
                {
                    if (notif is Notification<DiplomaticStateChangedNotificationData> diplomaticStateChangedNotif)
                    {
                        return diplomaticStateChangedNotif.Data.OtherEmpireIndex;
                    }
                    else if (notif is Notification<JustifiedWarAvailableNotificationData> justifiedWarAvailableNotif)
                    {
                        return justifiedWarAvailableNotif.Data.OtherEmpireIndex;
                    }

                    return -1;
                }
            };

            // Treaties mode checks the treaties bits of the same mandatory. Only diplomatic
            // reactions aimed at the local empire whose action is one of the listed values count,
            // and they count for the initiator; any other action falls through to -1.
            AllPoliciesPerDiplomaticScreenMode[(int)DiplomaticScreenMode.Treaties] = new Policy
            {
                AnyActiveMandatory = (otherEmpireIndex, mandatories) =>
                {
                    var mandatory = mandatories.FindMandatory<MandatoryDiplomaticPropositionPending>();

                    if (mandatory != null &&
                        mandatory.IsActive &&
                        (mandatory.GetPendingPropositions(otherEmpireIndex) & MandatoryDiplomaticPropositionPending.TreatiesPropositions) != 0)
                    {
                        return true;
                    }

                    return false;
                },
                IsNotificationRelevant = (notif) =>
                {
                    if (notif is Notification<DiplomaticReactionNotificationData> diplomaticReactionNotificationData)
                    {
                        if (diplomaticReactionNotificationData.Data.OtherEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
                        {
                            return -1;
                        }

                        switch (diplomaticReactionNotificationData.Data.DiplomaticAction)
                        {
                            case (DiplomaticAction)22:
                            case (DiplomaticAction)24:
                            case (DiplomaticAction)26:
                            case (DiplomaticAction)27:
                            case (DiplomaticAction)28:
                            case (DiplomaticAction)29:
                                return diplomaticReactionNotificationData.Data.InitiatorEmpireIndex;
                        }
                    }

                    return -1;
                }
            };

            // Trade mode has no mandatory check, and every trade notification maps to its
            // OtherEmpireIndex.
            AllPoliciesPerDiplomaticScreenMode[(int)DiplomaticScreenMode.Trade] = new Policy
            {
                AnyActiveMandatory = (otherEmpireIndex, mandatories) => false,
                IsNotificationRelevant = (notif) =>
                {
                    if (notif is Notification<TradeNotificationData> tradeNotificationData)
                    {
                        return tradeNotificationData.Data.OtherEmpireIndex;
                    }

                    return -1;
                }
            };

            // Crisis mode turns Urgent either for a pending crisis proposition or for an active
            // refused-demands mandatory that names that empire. The proposition check runs first
            // and short-circuits.
            AllPoliciesPerDiplomaticScreenMode[(int)DiplomaticScreenMode.Crisis] = new Policy
            {
                AnyActiveMandatory = (otherEmpireIndex, mandatories) =>
                {
                    var crisisMandatory = mandatories.FindMandatory<MandatoryDiplomaticPropositionPending>();

                    if (crisisMandatory != null &&
                        crisisMandatory.IsActive &&
                        (crisisMandatory.GetPendingPropositions(otherEmpireIndex) & MandatoryDiplomaticPropositionPending.CrisisPropositions) != 0)
                    {
                        return true;
                    }

                    var refusedMandatory = mandatories.FindMandatory<MandatoryDemandsRefused>();

                    if (refusedMandatory != null &&
                        refusedMandatory.IsActive &&
                        refusedMandatory.AnyRefusedDemandsBy(otherEmpireIndex))
                    {
                        return true;
                    }

                    return false;
                },

                IsNotificationRelevant = (notif) =>
                {
                    // Reactions aimed at the local empire count only for the two listed actions.
                    // Grievances, whether available or forgiven, map to the other empire, and a
                    // created demand maps to the empire that created it.
                    if (notif is Notification<DiplomaticReactionNotificationData> diplomaticReactionNotificationData)
                    {
                        if (diplomaticReactionNotificationData.Data.OtherEmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
                        {
                            return -1;
                        }

                        switch (diplomaticReactionNotificationData.Data.DiplomaticAction)
                        {
                            case (DiplomaticAction)5:
                            case (DiplomaticAction)6:
                                return diplomaticReactionNotificationData.Data.InitiatorEmpireIndex;
                        }
                    }
                    else if (notif is Notification<GrievanceAvailableNotificationData> grievanceAvailableNotificationData)
                    {
                        return grievanceAvailableNotificationData.Data.OtherEmpireIndex;
                    }
                    else if (notif is Notification<DemandCreatedNotificationData> demandCreatedNotificationData)
                    {
                        return demandCreatedNotificationData.Data.CreatorEmpireIndex;
                    }
                    else if (notif is Notification<GrievanceForgivenNotificationData> grievanceForgivenNotificationData)
                    {
                        return grievanceForgivenNotificationData.Data.OtherEmpireIndex;
                    }

                    return -1;
                }
            };
        }

        /// <summary>
        /// One State per major empire index, including a slot for the local empire itself. Null
        /// outside a presentation.
        /// </summary>
        private State[] allStatesPerOtherEmpireIndex;

        private static readonly int NumberOfModes;

        /// <summary>
        /// Raised only when a Refresh leaves at least one empire/mode value different from its
        /// previously committed value.
        /// </summary>
        public event Action Refreshed;

        /// <summary>
        /// Allocates fresh states, so every previous value starts at the enum default, then
        /// subscribes to banner changes. No Refresh runs here, so values stay at the default until
        /// the first event.
        /// </summary>
        public void OnPresentationStarted()
        {
            int numberOfEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;

            allStatesPerOtherEmpireIndex = new State[numberOfEmpires];
            for (int i = 0; i < numberOfEmpires; i++)
            {
                allStatesPerOtherEmpireIndex[i] = new State(NumberOfModes);
            }

            Snapshots.NotificationBannerSnapshot.PresentationDataChanged += this.NotificationBannerSnapshot_PresentationDataChanged;
        }

        /// <summary>
        /// Unsubscribes and drops the states. Any Refresh reached afterwards returns early because
        /// the array is null.
        /// </summary>
        public void OnPresentationShuttingDown()
        {
            Snapshots.NotificationBannerSnapshot.PresentationDataChanged -= this.NotificationBannerSnapshot_PresentationDataChanged;
            allStatesPerOtherEmpireIndex = null;
        }

        /// <summary>
        /// Ignored outside a presentation. Clears the current values for every empire and
        /// refreshes, so indicators are rebuilt for the new local empire. The previous values are
        /// kept, so Refreshed fires if the outcome differs.
        /// </summary>
        public void OnLocalEmpireChanged()
        {
            if (allStatesPerOtherEmpireIndex != null)
            {
                for (int numberOfEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires, i = 0; i < numberOfEmpires; i++)
                {
                    Array.Clear(allStatesPerOtherEmpireIndex[i].NotificationTypePerMode, 0, NumberOfModes);
                }

                this.Refresh();
            }
        }

        /// <summary>
        /// Reads the value produced by the last Refresh. Valid only while a presentation runs,
        /// since the array is null otherwise. otherEmpireIndex must be below NumberOfMajorEmpires.
        /// </summary>
        public DiplomaticNotificationType GetNotificationType(DiplomaticScreenMode mode, int otherEmpireIndex)
        {
            return allStatesPerOtherEmpireIndex[otherEmpireIndex].NotificationTypePerMode[(int)mode];
        }

        /// <summary>
        /// Uses the policy stored for DiplomaticScreenMode.None. If that slot has no relevance
        /// delegate, each notification evaluates to -1 and so matches no valid empire index.
        /// </summary>
        public void NotifyDiplomaticScreenRead(int otherEmpireIndex)
        {
            this.NotifyDiplomaticModeRead(otherEmpireIndex, DiplomaticScreenMode.None);
        }

        /// <summary>
        /// Marks as read every received, not map-displayed notification that the mode's policy
        /// attributes to otherEmpireIndex. It does this by posting one status-change order per
        /// notification to the sandbox, not by editing the snapshot.
        /// </summary>
        public void NotifyDiplomaticModeRead(int otherEmpireIndex, DiplomaticScreenMode diplomaticScreenMode)
        {
            // Read all relevant notifications.
            var notifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;

            for (int notificationsCount = notifications.Count, i = 0; i < notificationsCount; i++)
            {
                Notification notification = notifications[i];
                if (notification.NotificationStatus == NotificationStatus.Received &&
                    (notification.NotificationFlags & NotificationFlags.DiplayedInMap) == 0)
                {
                    // A null relevance delegate yields -1, which never equals a valid empire
                    // index.
                    if ((AllPoliciesPerDiplomaticScreenMode[(int)diplomaticScreenMode].IsNotificationRelevant?.Invoke(notification) ?? -1) == otherEmpireIndex)
                    {
                        SandboxManager.PostOrder(new OrderChangeNotificationStatus { NotificationId = notification.NotificationId, NewStatus = NotificationStatus.Read });
                    }
                }
            }
        }

        /// <summary>
        /// Both mandatory callbacks ignore their arguments and rebuild everything, reading
        /// mandatories again through WindowsUtils.MandatoriesController.
        /// </summary>
        void IMandatoriesListener.Refresh(ReadOnlyCollection<Mandatory> allMandatories)
        {
            this.Refresh();
        }

        void IMandatoriesListener.Clear()
        {
            this.Refresh();
        }

        /// <summary>
        /// Order matters. Current values are cleared, raised by notifications, raised to at least
        /// Urgent by mandatories, then reset to the default for empires the local empire does not
        /// know, so unknown empires show no indicator even when a mandatory applies. Only then are
        /// the values compared with the committed ones.
        /// </summary>
        private void Refresh()
        {
            if (allStatesPerOtherEmpireIndex == null)
            {
                return;
            }

            this.ClearCurrentNotificationTypes();
            this.CheckNotifications();
            this.CheckMandatories();
            this.RemoveUnknownEmpires();

            if (this.CheckStateChange())
            {
                this.Refreshed?.Invoke();
            }
        }

        private bool CheckStateChange()
        {
            bool hasChanged = false;

            for (int numberOfEmpires = allStatesPerOtherEmpireIndex.Length, i = 0; i < numberOfEmpires; i++)
            {
                ref State state = ref allStatesPerOtherEmpireIndex[i];

                // Uses |= instead of returning early so that every state is committed, even after
                // a change has been found.
                hasChanged |= state.AnyChange();
                state.CommitChanges();
            }

            return hasChanged;
        }

        private void ClearCurrentNotificationTypes()
        {
            for (int numberOfEmpires = allStatesPerOtherEmpireIndex.Length, i = 0; i < numberOfEmpires; i++)
            {
                allStatesPerOtherEmpireIndex[i].ClearCurrentTypes();
            }
        }

        /// <summary>
        /// Each eligible notification is offered to every mode's policy, so one notification can
        /// raise several modes. Within a mode, the strongest type among all notifications for an
        /// empire wins.
        /// </summary>
        private void CheckNotifications()
        {
            var notifications = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications;

            for (int notificationsCount = notifications.Count, i = 0; i < notificationsCount; i++)
            {
                Notification notification = notifications[i];
                if (notification.NotificationStatus == NotificationStatus.Received &&
                    (notification.NotificationFlags & NotificationFlags.DiplayedInMap) == 0)
                {
                    for (int j = 0; j < NumberOfModes; j++)
                    {
                        int otherEmpireIndex = AllPoliciesPerDiplomaticScreenMode[j].IsNotificationRelevant?.Invoke(notification) ?? -1;

                        // -1 means not relevant to this mode. A non-negative index is used
                        // directly, so policies must return an index below the number of major
                        // empires.
                        if (otherEmpireIndex >= 0)
                        {
                            ref var otherEmpireState = ref allStatesPerOtherEmpireIndex[otherEmpireIndex];

                            var key = this.FindDiplomaticNotificationType(notification);
                            var previousValue = otherEmpireState.NotificationTypePerMode[j];
                            // Keeps the larger underlying enum value, so the ranking follows the
                            // numeric values of DiplomaticNotificationType. With underlying values
                            // 1 and 2 in either order, the entry ends as 2.
                            otherEmpireState.NotificationTypePerMode[j] = (DiplomaticNotificationType)Mathf.Max((int)key, (int)previousValue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reactions take their type from the UI mapper of their diplomatic action, or Info when no
        /// mapper exists. Other notifications are matched on their data type, and unlisted types
        /// log a warning and fall back to Info.
        /// </summary>
        private DiplomaticNotificationType FindDiplomaticNotificationType(Notification notification)
        {
            if (notification is Notification<DiplomaticReactionNotificationData> diplomaticReactionNotificationData)
            {
                return DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticActionUIMapper>(diplomaticReactionNotificationData.Data.DiplomaticAction)?.NotificationType ?? DiplomaticNotificationType.Info;
            }

            var type = notification.NotificationDataType;

            if (type == typeof(TradeNotificationData)) { return DiplomaticNotificationType.Info; }
            if (type == typeof(GrievanceAvailableNotificationData)) { return DiplomaticNotificationType.Info; }
            if (type == typeof(GrievanceForgivenNotificationData)) { return DiplomaticNotificationType.Info; }
            if (type == typeof(DiplomaticStateChangedNotificationData)) { return DiplomaticNotificationType.Opportunity; }
            if (type == typeof(JustifiedWarAvailableNotificationData)) { return DiplomaticNotificationType.Info; }
            if (type == typeof(DemandCreatedNotificationData)) { return DiplomaticNotificationType.Opportunity; }
            if (type == typeof(MoodMessageNotificationData)) { return DiplomaticNotificationType.Learning; }

            Diagnostics.LogWarning($"No DiplomaticNotificationType is specified for '{type.Name}'");
            return DiplomaticNotificationType.Info;
        }

        /// <summary>
        /// Skipped entirely when no mandatories controller is available, which leaves only
        /// notification-based values. The local empire's own slot is never raised here.
        /// </summary>
        private void CheckMandatories()
        {
            var controller = WindowsUtils.MandatoriesController;

            if (controller != null)
            {
                var localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

                for (int numberOfEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires, otherEmpireIndex = 0; otherEmpireIndex < numberOfEmpires; otherEmpireIndex++)
                {
                    if (localEmpireIndex != otherEmpireIndex)
                    {
                        ref var otherEmpireState = ref allStatesPerOtherEmpireIndex[otherEmpireIndex];

                        for (int i = 0; i < NumberOfModes; i++)
                        {
                            if (AllPoliciesPerDiplomaticScreenMode[i].AnyActiveMandatory?.Invoke(otherEmpireIndex, controller) ?? false)
                            {
                                var previousValue = otherEmpireState.NotificationTypePerMode[i];
                                // Raises the value to at least Urgent and keeps any stronger value
                                // a notification already set.
                                otherEmpireState.NotificationTypePerMode[i] = (DiplomaticNotificationType)Mathf.Max((int)DiplomaticNotificationType.Urgent, (int)previousValue);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after CheckMandatories, so it also clears Urgent values for unknown empires. The
        /// local empire's slot is left as it is.
        /// </summary>
        private void RemoveUnknownEmpires()
        {
            // There may be notifications concerning empires which are not 'known'.

            int numberOfMajorEmpires = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
            int localEmpireIndex = GameUtils.GetCurrentEmpireInfo().EmpireIndex;
            for (int otherEmpireIndex = 0; otherEmpireIndex < numberOfMajorEmpires; otherEmpireIndex++)
            {
                if (localEmpireIndex != otherEmpireIndex)
                {
                    if (!GameUtils.IsMajorEmpireKnownByLocalEmpire(otherEmpireIndex))
                    {
                        Array.Clear(allStatesPerOtherEmpireIndex[otherEmpireIndex].NotificationTypePerMode, 0, NumberOfModes);
                    }
                }
            }
        }

        private void NotificationBannerSnapshot_PresentationDataChanged()
        {
            this.Refresh();
        }
    }
}
