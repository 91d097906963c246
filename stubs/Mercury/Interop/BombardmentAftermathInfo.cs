// Stand-in for the game's interop type BombardmentAftermathInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardmentAftermathInfo
	{
		public Cyrotor.Mercury.Interop.BombardmentAftermathEmpireInfo[] AftermathPerEmpire;

		public int AftermathPerEmpireCount;

		public Cyrotor.Mercury.Interop.DamageActionType BombardmentType;

		public Cyrotor.Mercury.Interop.BombardmentAftermathInfo[] Data;

		public int Frame;

		public bool IsEmpireConcerned(int arg0)
		{
			return default(bool);
		}

		public bool IsStealthy;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID StrikeGUID;

		public int StrikerEmpireIndex;

		public int StrikerEntityNameInfo;

		public void TryGetIndexOfAftermathPerTargetEmpire(int arg0, ref int arg1)
		{
		}
	}
}
