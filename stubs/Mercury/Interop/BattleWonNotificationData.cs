// Stand-in for the game's interop type BattleWonNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleWonNotificationData
	{
		public Cyrotor.Mercury.WorldPosition BattlePosition;

		public bool IsSiege;

		public float MoralGain;

		public int OtherEmpireIndex;
	}
}
