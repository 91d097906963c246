// Stand-in for the game's interop type RequestSimulationEventEffectsEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestSimulationEventEffectsEvaluation : Request
	{
		public Cyrotor.Mercury.Interop.WorkingCostModifiersEvaluation CostModifierOutput;

		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation EffectOutput;

		public int EmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] SimulationEventEffects;
	}
}
