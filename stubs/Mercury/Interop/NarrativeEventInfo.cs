// Stand-in for the game's interop type NarrativeEventInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NarrativeEventInfo
	{
		public ulong GeoLocalization;

		public Cyrotor.StaticString NarrativeEventDefinitionName;

		public int PoolAllocationIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID;

		public Cyrotor.Mercury.WorldPosition WorldPosition;

	}
}
