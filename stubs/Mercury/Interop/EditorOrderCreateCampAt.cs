// Stand-in for the game's interop type EditorOrderCreateCampAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateCampAt : EditorOrder
	{
		public int CampTileIndex;

		public int EmpireIndex;
	}
}
