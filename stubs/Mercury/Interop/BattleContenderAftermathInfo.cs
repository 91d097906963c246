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
			int count = this.ParticipantAftermathInfos?.Length ?? 0;
			for (int index = 0; index < count; index++)
			{
				if (this.ParticipantAftermathInfos[index].ParticipantRole == Cyrotor.Mercury.Simulation.ParticipantRole.Main)
				{
					return index;
				}
			}

			return -1;
		}

		public Cyrotor.Mercury.Interop.ParticipantAftermathInfo[] ParticipantAftermathInfos;
	}
}
