// Stand-in for the game's interop type EditorOrderEnqueueConstructible.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderEnqueueConstructible : EditorOrder
	{
		public Cyrotor.StaticString ConstructibleName;

		public int ConstructionTileIndex;

		public int SettlementTileIndex;
	}
}
