// Stand-in for the game's interop type RequestStatusInfosEffectsEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestStatusInfosEffectsEvaluation : Request
	{
		public Cyrotor.Mercury.Interop.WorkingCostModifiersEvaluation[] CostModifierOutputs;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID EntityGuid;

		public Cyrotor.Mercury.Interop.StatusEvaluations[] Outputs;

		public Cyrotor.Mercury.ListOfStruct<Cyrotor.StaticString> StatusCategories;
	}
}
