// Stand-in for the game's interop type EditorOrderEnqueueTechnology.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderEnqueueTechnology : EditorOrder
	{
		public int EmpireIndex;

		public Cyrotor.StaticString TechnologyName;
	}
}
