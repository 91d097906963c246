// Stand-in for the game's interop request RequestPropertyBreakdownEvaluation: the simulation answers it in its output.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestPropertyBreakdownEvaluation : Request
	{
		public Cyrotor.Mercury.Simulation.BreakdownOptions Options;

		public Cyrotor.Mercury.Interop.PropertyBreakdownOutput PropertyBreakdownOutput = new Cyrotor.Mercury.Interop.PropertyBreakdownOutput();

		public string PropertyName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGuid;

		public string SubPropertyName;
	}
}
