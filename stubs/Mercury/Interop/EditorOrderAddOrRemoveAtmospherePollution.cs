// Stand-in for the game's interop type EditorOrderAddOrRemoveAtmospherePollution.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderAddOrRemoveAtmospherePollution : EditorOrder
	{
		public int Delta;
	}
}
