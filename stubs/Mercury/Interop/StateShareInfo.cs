// Stand-in for the game's interop type StateShareInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct StateShareInfo
	{
		public float CalculatedPriority;

		public Cyrotor.Mercury.Data.Simulation.SharedStateEventDefinition.Category Category;

		public bool Complete;

		public string Description;

		public string Title;
	}
}
