// Stand-in for the game's interop type NarrativeEventInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NarrativeEventInfo : IInfoWithSimulationEntityGUID
	{
		public ulong GeoLocalization;

		public Cyrotor.StaticString NarrativeEventDefinitionName;

		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
