// Stand-in for the game's interop type NaturalWonderDiscoveredNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NaturalWonderDiscoveredNotificationData
	{
		public Cyrotor.FixedPoint FameGain;

		public bool IsFirstToDiscover;

		public Cyrotor.StaticString NaturalWonderDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID NaturalWonderGUID;

		public int NaturalWonderInfoIndex;

		public Cyrotor.FixedPoint ScienceGain;
	}
}
