// Stand-in for the game's SimulationEntityGUID: members called by the client.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct SimulationEntityGUID
	{
		public ulong Data
		{
			get
			{
				return this.value;
			}
		}
	}
}
