// Stand-in for the game's interop type EditorOrderEvolveCampToCity.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderEvolveCampToCity : EditorOrder
	{
		public int CampTileIndex;
	}
}
