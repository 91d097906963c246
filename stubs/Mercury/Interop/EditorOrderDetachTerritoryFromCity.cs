// Stand-in for the game's interop type EditorOrderDetachTerritoryFromCity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderDetachTerritoryFromCity : EditorOrder
	{
		public int AdiministrativeCenterToDetachTileIndex;

		public int CityTileIndex;
	}
}
