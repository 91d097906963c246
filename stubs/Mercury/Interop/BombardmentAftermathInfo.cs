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

		public bool IsEmpireConcerned(int empireIndex)
		{
			int index = -1;
			this.TryGetIndexOfAftermathPerTargetEmpire(empireIndex, ref index);
			return this.StrikerEmpireIndex == empireIndex || index >= 0;
		}

		public bool IsStealthy;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID StrikeGUID;

		public int StrikerEmpireIndex;

		public Cyrotor.Mercury.Interop.EntityNameInfo StrikerEntityNameInfo;

		public void TryGetIndexOfAftermathPerTargetEmpire(int empireIndex, ref int index)
		{
			for (int aftermath = 0; aftermath < this.AftermathPerEmpireCount; aftermath++)
			{
				if (this.AftermathPerEmpire[aftermath].TargetEmpireIndex == empireIndex)
				{
					index = aftermath;
					return;
				}
			}
		}
	}
}
