// Stand-in for the game's interop type OrderAcknowledgeNarratorSentence.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderAcknowledgeNarratorSentence : Order
	{
		public int EmpireIndex;

		public Cyrotor.StaticString Key;

		public int TileIndex;
	}
}
