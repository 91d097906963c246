// Stand-in for the game's interop type OrderDetachTerritoryFromCity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderDetachTerritoryFromCity : Order
	{
		public ulong CityGUID;

		public bool CreateNewSettlement;

		public int TerritoryToDetach;
	}
}
