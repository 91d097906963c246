// Stand-in for the game's interop type LocalizedCostModifierLineCollection.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct LocalizedCostModifierLineCollection
	{
		public void BuildCostModifiersString(System.Text.StringBuilder arg0)
		{
		}

		public int CostModifierCount;

		public string[] CostModifierLines;

		public bool IsEmpty;
	}
}
