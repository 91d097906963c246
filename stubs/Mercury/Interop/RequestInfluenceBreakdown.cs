// Stand-in for the game's interop type RequestInfluenceBreakdown.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestInfluenceBreakdown : Request
	{
		public int CultureIndex;

		public Cyrotor.Mercury.Interop.PropertyBreakdownOutput PropertyBreakdownOutput;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGuid;

		public int TerritoryIndex;
	}
}
