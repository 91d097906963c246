// Stand-in for the game's interop type EditorOrderUnlockCivic.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderUnlockCivic : EditorOrder
	{
		public Cyrotor.StaticString CivicName;

		public int EmpireIndex;
	}
}
