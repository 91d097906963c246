// Stand-in for the game's interop type OrderPatronizeMinorEmpire.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderPatronizeMinorEmpire : Order
	{
		public Cyrotor.Mercury.Data.Simulation.PatronageDefinition.PatronizeCurrency Currency;

		public byte MinorEmpireIndex;
	}
}
