// Stand-in for the game's interop type EditorOrderForceVassalToLiege.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderForceVassalToLiege : EditorOrder
	{
		public int LiegeEmpireIndex;

		public int VassalEmpireIndex;
	}
}
