// Stand-in for the game's interop type NuclearStrikeInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct NuclearStrikeInfo
	{
		public int InstigatorEmpireIndex;

		public int NuclearStrikeRadius;

		public int TargetEmpireIndex;

		public int TargetTileIndex;

		public int TurnToTrigger;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID UnitGUID;
	}
}
