/*
 * Marks each major empire that sent a newly created diplomatic-reaction notification, and on
 * activation points the diplomatic cursor at the lowest-index marked empire. Every
 * notification-banner change triggers Refresh, and RefreshData rebuilds the flags from the
 * notification list. UnregisterSnapshot drops the array, so the next refresh allocates a new one.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using UnityEngine;
using Notification = Cyrotor.Mercury.Interop.Notification;

namespace Cyrotor.Mercury.UI
{
	public class MandatoryDiplomatic : Mandatory
	{
		private bool[] anyMandatoriesPerEmpireIndex;

		public override int Priority => 35;

		public override void Activate()
		{
			int majorEmpireCount = anyMandatoriesPerEmpireIndex?.Length ?? 0;

			for (int i = 0; i < majorEmpireCount; i++)
			{
				if (anyMandatoriesPerEmpireIndex[i])
				{
					Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(i);
					// There is no round-robin here: the first flagged empire is always the one
					// picked.
					break;
				}
			}
		}

		protected override void RegisterSnapshot()
		{
			Snapshots.NotificationBannerSnapshot.PresentationDataChanged += Refresh;
		}

		protected override void UnregisterSnapshot()
		{
			// Set to null, which Activate treats as zero empires, so it then does nothing.
			anyMandatoriesPerEmpireIndex = null;
			Snapshots.NotificationBannerSnapshot.PresentationDataChanged -= Refresh;
		}

		protected override bool RefreshData()
		{
			int majorEmpireCount = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
			System.Array.Resize(ref anyMandatoriesPerEmpireIndex, majorEmpireCount);
			System.Array.Clear(anyMandatoriesPerEmpireIndex, 0, majorEmpireCount);

			bool anyMandatory = false;
			int notificationCount = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications.Count;

			for (int i = 0; i < notificationCount; i++)
			{
				// The as cast gives null for other notification types, and those are skipped.
				Notification<DiplomaticReactionNotificationData> notification = Snapshots.NotificationBannerSnapshot.PresentationData.Notifications[i] as Notification<DiplomaticReactionNotificationData>;

				if (notification != null)
				{
					if (notification.NotificationStatus == NotificationStatus.Created)
					{
						DiplomaticActionUIMapper actionMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper<DiplomaticActionUIMapper>(notification.Data.DiplomaticAction);

						// Only actions whose UI mapper declares ReactionToDiplomaticAction count;
						// a missing mapper is skipped.
						if (actionMapper != null && actionMapper.NotificationType == DiplomaticNotificationType.ReactionToDiplomaticAction)
						{
							int majorEmpireIndex = notification.Data.InitiatorEmpireIndex;

							anyMandatory = true;
							// The initiator's empire index is used directly as the array index.
							anyMandatoriesPerEmpireIndex[majorEmpireIndex] = true;
						}
					}
				}
			}

			return anyMandatory;
		}
	}
}
