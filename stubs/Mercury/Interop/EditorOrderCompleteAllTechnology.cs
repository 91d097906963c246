// Stand-in for the game's interop type EditorOrderCompleteAllTechnology.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCompleteAllTechnology : EditorOrder
	{
		public int EmpireIndex;

		public int EraIndex;
	}
}
