// Stand-in for the game's interop type ArtilleryStrikeReport.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ArtilleryStrikeReport
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ArtilleryStrikeGUID;

		public int SimulationArtilleryStrikeState;

	}
}
