// Stand-in for the game's interop type CuriosityCollectedNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CuriosityCollectedNotificationData
	{
		public Cyrotor.StaticString CuriosityDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID CuriosityGUID;

		public int PoolAllocationIndex;

		public int TileIndex;
	}
}
