// Stand-in for the game's interop type DemandGain.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DemandGain
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID GainGuid;

		public Cyrotor.Mercury.Data.Simulation.DiplomaticAction GainParam;

		public int GainParamName;
	}
}
