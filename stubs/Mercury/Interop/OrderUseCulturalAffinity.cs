// Stand-in for the game's interop type OrderUseCulturalAffinity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderUseCulturalAffinity : Order
	{
		public int TerritoryIndex;
	}
}
