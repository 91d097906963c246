// Stand-in for the game's interop type EditorOrderCreateSquadronAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateSquadronAt : EditorOrder
	{
		public Cyrotor.StaticString AirUnitDefinitionName;

		public int EmpireIndex;

		public int TileIndex;
	}
}
