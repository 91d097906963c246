// Stand-in for the game's interop type OrderAcknowledgeBombardmentAftermath.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAcknowledgeBombardmentAftermath : Order
	{
		public int[] BombardmentAftermathPoolAllocationIndexes;

		public int EmpireIndex;
	}
}
