// Stand-in for the game's interop type EditorOrderCreateCityAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateCityAt : EditorOrder
	{
		public int CityTileIndex;

		public int EmpireIndex;
	}
}
