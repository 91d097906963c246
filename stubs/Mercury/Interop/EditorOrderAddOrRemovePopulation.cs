// Stand-in for the game's interop type EditorOrderAddOrRemovePopulation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderAddOrRemovePopulation : EditorOrder
	{
		public float PopulationDiff;

		public int SettlementTileIndex;
	}
}
