// Stand-in for the game's interop type EditorOrderAddUnitToSquadron.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderAddUnitToSquadron : EditorOrder
	{
		public Cyrotor.StaticString AirUnitDefinitionName;

		public int SquadronTileIndex;
	}
}
