// Stand-in for the game's interop type EditorOrderCreateArtificialWonderAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateArtificialWonderAt : EditorOrder
	{
		public Cyrotor.StaticString ArtificialWonderDefinitionName;

		public int TileIndex;
	}
}
