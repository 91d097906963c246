// Stand-in for the game's interop type IInfoWithSimulationEntityGUID.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial interface IInfoWithSimulationEntityGUID
	{
		Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; }
	}
}
