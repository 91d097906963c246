// Stand-in for the game's interop type RequestDistrictFortificationBreakdownEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestDistrictFortificationBreakdownEvaluation : Request
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID DistrictGuid;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Interop.PropertyBreakdownPart> PropertyBreakdownParts;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGuid;
	}
}
