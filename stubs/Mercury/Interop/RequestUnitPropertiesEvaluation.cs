// Stand-in for the game's interop type RequestUnitPropertiesEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestUnitPropertiesEvaluation : Request
	{
		public Cyrotor.Mercury.Simulation.SimulationEntityGUID ContextGuid;

		public Cyrotor.Mercury.Data.Simulation.UnitDefinition UnitDefinition;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID UnitGuid;

		public Cyrotor.Mercury.Interop.PropertyBreakdownOutput UnitHealthRegenBreakdown;

		public Cyrotor.Mercury.Interop.UnitPropertiesEvaluation UnitProperties;
	}
}
