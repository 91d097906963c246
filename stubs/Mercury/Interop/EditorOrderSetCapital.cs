// Stand-in for the game's interop type EditorOrderSetCapital.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderSetCapital : EditorOrder
	{
		public int CityTileIndex;
	}
}
