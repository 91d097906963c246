// Stand-in for the game's interop type EditorOrderSetInfluenceStock.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderSetInfluenceStock : EditorOrder
	{
		public int EmpireIndex;

		public int InfluenceStock;
	}
}
