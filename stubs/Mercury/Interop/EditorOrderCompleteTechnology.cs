// Stand-in for the game's interop type EditorOrderCompleteTechnology.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderCompleteTechnology : EditorOrder
	{
		public int EmpireIndex;

		public Cyrotor.StaticString TechnologyName;
	}
}
