// Stand-in for the game's interop type BattleAftermathInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattleAftermathInfo
	{
		public Cyrotor.Mercury.Interop.BattleGroupAftermathInfo Attacker;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public int ContendersCount;

		public Cyrotor.Mercury.Interop.BattleGroupAftermathInfo Defender;

		public int DefenderTerritoryIndex;

		public bool IsContender(int empireIndex)
		{
			return this.Attacker.IndexOfContender(empireIndex) >= 0 || this.Defender.IndexOfContender(empireIndex) >= 0;
		}

		public int NumberOfRounds;

		public int TerritorySettlementIndex;

		public bool WasSiege;
	}
}
