// Stand-in for the game's interop type BattleContenderAftermathInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleContenderAftermathInfo
	{
		public Cyrotor.Mercury.BattleSpoils BattleSpoils;

		public int EmpireIndex;

		public int IndexOfMainParticipant()
		{
			return default(int);
		}

		public Cyrotor.Mercury.Interop.ParticipantAftermathInfo[] ParticipantAftermathInfos;
	}
}
