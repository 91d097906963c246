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

			public int IndexOf(int arg0)
		{
			return default(int);
		}

			public int IndexOfBattleAftermath(Cyrotor.Mercury.Simulation.SimulationEntityGUID arg0)
		{
			return default(int);
		}

			public int IndexOfBombardmentSufferedStack(int arg0)
		{
			return default(int);
		}

			public System.Collections.Generic.List<Cyrotor.Mercury.Interop.Notification> Notifications;
		}
	}
}
