// Stand-in for the game's interop type BombardmentAftermathDistrictInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BombardmentAftermathDistrictInfo
	{
		public Cyrotor.StaticString ConstructibleDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGUID;

		public bool IsDestroyed;
	}
}
