// Stand-in for the game's interop type OrderClaimArtificialWonder.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderClaimArtificialWonder : Order
	{
		public Cyrotor.StaticString ArtificialWonderName;
	}
}
