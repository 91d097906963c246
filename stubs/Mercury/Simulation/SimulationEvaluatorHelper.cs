// Stand-in for the game's simulation type SimulationEvaluatorHelper.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial class SimulationEvaluatorHelper
	{
		public static void Evaluate(object arg0, ref Cyrotor.Mercury.Interop.EffectEvaluation arg1, ref Cyrotor.Mercury.Interop.LocalizedCostModifierLineCollection arg2)
		{
		}

		public static void GenerateCostModifierEvaluations(object arg0)
		{
		}

		public static void GenerateDescriptorBreakdownEvaluations(object arg0)
		{
		}

		public static void GenerateDescriptorEvaluations(Cyrotor.Framework.IDatabase<Cyrotor.Framework.Simulation.Description.Descriptor> descriptors, Cyrotor.Framework.IDatabase<Cyrotor.Mercury.Interop.DescriptorEvaluation> descriptorEvaluations)
		{
		}

		public static void InitializeSimulationEventEffectStatics()
		{
		}

		public static string LocalizeSimulationEventEffect(Cyrotor.Mercury.Data.Simulation.SimulationEventEffect arg0)
		{
			return default(string);
		}
	}
}
