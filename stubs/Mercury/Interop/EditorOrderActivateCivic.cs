// Stand-in for the game's interop type EditorOrderActivateCivic.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderActivateCivic : EditorOrder
	{
		public int ChoiceIndex;

		public Cyrotor.StaticString CivicName;

		public int EmpireIndex;
	}
}
