// Stand-in for the game's interop type EditorOrderCreateAnimalGroupAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateAnimalGroupAt : EditorOrder
	{
		public Cyrotor.StaticString AnimalUnitDefinitionName;

		public int RequestedAnimalGroupIndex;

		public int TileIndex;
	}
}
