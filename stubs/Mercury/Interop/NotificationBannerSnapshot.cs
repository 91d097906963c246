// Stand-in for the game's interop type NotificationBannerSnapshot.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class NotificationBannerSnapshot : Snapshot<NotificationBannerSnapshot.Data>
	{
		public partial class Data : Snapshot.Data
		{
			public int EmpireIndex;

			public int IndexOf(int notificationId)
			{
				return this.Notifications?.FindIndex(notification => notification.NotificationId == notificationId) ?? -1;
			}

			public int IndexOfBattleAftermath(Cyrotor.Mercury.Simulation.SimulationEntityGUID battleGuid)
			{
				return this.Notifications?.FindIndex(notification => notification is Notification<BattleAftermathNotificationData> aftermath && aftermath.Data.BattleAftermathInfo.BattleGUID == battleGuid) ?? -1;
			}

			public int IndexOfBombardmentSufferedStack(int arg0)
		{
			return this.Notifications?.FindIndex(notification => notification is Notification<BombardmentSufferedNotificationData> suffered && suffered.Data.StackPoolAllocationIndex == arg0) ?? -1;
		}

			public System.Collections.Generic.List<Cyrotor.Mercury.Interop.Notification> Notifications;
		}
	}
}
