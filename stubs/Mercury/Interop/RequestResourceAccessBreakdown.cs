// Stand-in for the game's interop type RequestResourceAccessBreakdown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestResourceAccessBreakdown : Request
	{
		public object Clear()
		{
			return default(object);
		}

		public int EmpireIndex;

		public int OtherEmpireIndex;

		public object Output;

		public Cyrotor.Mercury.Data.Simulation.ResourceType ResourceType;
	}
}
