// Stand-in for the game's interop type OrderChangeSurrenderTerritoryState.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderChangeSurrenderTerritoryState : Order
	{
		public bool Included;

		public int OtherEmpireIndex;

		public int TerritoryIndex;
	}
}
