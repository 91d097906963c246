// Stand-in for the game's interop type BattleLostNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleLostNotificationData
	{
		public Cyrotor.Mercury.WorldPosition BattlePosition;

		public bool IsRetreat;

		public bool IsSiege;

		public float MoralLoss;

		public int OtherEmpireIndex;
	}
}
