// Stand-in for the game's interop type OrderForcePatronageStock.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderForcePatronageStock : Order
	{
		public int DesiredPatronageStock;

		public byte MajorEmpireIndex;

		public byte MinorEmpireIndex;
	}
}
