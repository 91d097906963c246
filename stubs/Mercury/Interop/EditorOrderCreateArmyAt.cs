// Stand-in for the game's interop type EditorOrderCreateArmyAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateArmyAt : EditorOrder
	{
		public int AnimalGroupIndex;

		public int EmpireIndex;

		public int TileIndex;

		public Cyrotor.StaticString UnitDefinitionName;
	}
}
