// Stand-in for the game's interop type EditorOrderCreateExtensionDistrictAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateExtensionDistrictAt : EditorOrder
	{
		public Cyrotor.StaticString DistrictDefinitionName;

		public int TileIndex;
	}
}
