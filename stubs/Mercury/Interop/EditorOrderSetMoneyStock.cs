// Stand-in for the game's interop type EditorOrderSetMoneyStock.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderSetMoneyStock : EditorOrder
	{
		public int EmpireIndex;

		public int MoneyStock;
	}
}
