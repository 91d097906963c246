// Stand-in for the game's interop type SquadronActionInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct SquadronActionInfo
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] AvailableUnits;

		public int AvailableUnitsCount;

		public Cyrotor.Mercury.Interop.SquadronActionFailureFlags FailureFlags;

		public bool IsValid;

		public Cyrotor.Mercury.Interop.SquadronActionType SquadronAction;

		public Cyrotor.Mercury.Interop.SquadronActionFailureFlags[] TargetsFailureFlags;

		public int[] ValidPositions;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID[] ValidTargets;

		public int ValidTargetsCount;
	}
}
