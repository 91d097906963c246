// Stand-in for the game's interop type OrderExecuteGrievanceAction.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderExecuteGrievanceAction : Order
	{
		public Cyrotor.Mercury.Data.Simulation.DiplomaticGrievanceAction GrievanceAction;

		public int GrievanceIndex;

		public int OtherEmpireIndex;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID TargetEntityGUID;
	}
}
