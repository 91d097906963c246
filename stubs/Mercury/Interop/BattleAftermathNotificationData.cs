// Stand-in for the game's interop type BattleAftermathNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleAftermathNotificationData
	{
		public Cyrotor.Mercury.Interop.BattleAftermathInfo BattleAftermathInfo;
	}
}
