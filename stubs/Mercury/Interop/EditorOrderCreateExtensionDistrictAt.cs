// Stand-in for the game's interop type EditorOrderCreateExtensionDistrictAt.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCreateExtensionDistrictAt : EditorOrder
	{
		public string DistrictDefinitionName;

		public int TileIndex;

	}
}
