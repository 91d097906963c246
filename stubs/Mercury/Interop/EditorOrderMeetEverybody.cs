// Stand-in for the game's interop type EditorOrderMeetEverybody.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderMeetEverybody : EditorOrder
	{
		public int EmpireIndex;
	}
}
