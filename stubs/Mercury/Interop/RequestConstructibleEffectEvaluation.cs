// Stand-in for the game's interop type RequestConstructibleEffectEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestConstructibleEffectEvaluation : Request
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ContextGuid;

		public Cyrotor.Mercury.Interop.WorkingCostModifiersEvaluation CostModifierOutput;

		public Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition DatatableElement;

		public Cyrotor.Mercury.Data.Simulation.FactionDefinition FactionDefinition;

		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation Output;
	}
}
