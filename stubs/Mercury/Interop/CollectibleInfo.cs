// Stand-in for the game's interop type CollectibleInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CollectibleInfo : IInfoWithSimulationEntityGUID
	{
		public Cyrotor.StaticString CollectibleDefinitionName;

		public int EmpireAvailabilityBits;

		public int EmpireCollectedBits;

		public int EmpireDetectedBits;

		public bool IsAvailableFor(int arg0)
		{
			return default(bool);
		}

		public bool IsCollectedThisTurnBy(int arg0)
		{
			return default(bool);
		}

		public bool IsDetectedBy(int arg0)
		{
			return default(bool);
		}

		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public int TileIndex;
	}
}
