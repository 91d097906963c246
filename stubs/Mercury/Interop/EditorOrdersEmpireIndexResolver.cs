// Stand-in for the game's interop type EditorOrdersEmpireIndexResolver.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrdersEmpireIndexResolver : EditorOrder
	{
		public string[] EmpireUniqueIdentifiers;
	}
}
