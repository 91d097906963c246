// Stand-in for the game's interop type RequestResourceAccessBreakdown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestResourceAccessBreakdown : Request
	{
		public void Clear()
		{
		}

		public int EmpireIndex;

		public int OtherEmpireIndex;

		public Cyrotor.Mercury.Interop.ResourceAccessBreakdownEvaluation Output;

		public Cyrotor.Mercury.Data.Simulation.ResourceType ResourceType;
	}
}
