// Stand-in for the game's interop type WorkingCostModifiersEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class WorkingCostModifiersEvaluation
	{
		public void Add(Cyrotor.Mercury.Data.Simulation.CostModifierDefinition arg0)
		{
		}

		public void Clear()
		{
		}

		public void FillOutput(ref Cyrotor.Mercury.Interop.LocalizedCostModifierLineCollection arg0)
		{
		}
	}
}
