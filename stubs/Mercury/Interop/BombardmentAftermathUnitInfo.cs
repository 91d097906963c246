// Stand-in for the game's interop type BombardmentAftermathUnitInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardmentAftermathUnitInfo
	{
		public Cyrotor.StaticString ConstructibleDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

		public bool IsDead;
	}
}
