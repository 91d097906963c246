// Stand-in for the game's interop type EditorOrderCreateMinorEmpireAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateMinorEmpireAt : EditorOrder
	{
		public Cyrotor.StaticString FactionDefinitionName;

		public int RequestedEmpireIndex;

		public int TileIndex;
	}
}
