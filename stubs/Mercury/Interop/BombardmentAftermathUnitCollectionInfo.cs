// Stand-in for the game's interop type BombardmentAftermathUnitCollectionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardmentAftermathUnitCollectionInfo
	{
		public Cyrotor.Mercury.Simulation.ArmyFlags ArmyFlags;

		public Cyrotor.Mercury.Interop.BombardmentAftermathUnitInfo[] Units;
	}
}
