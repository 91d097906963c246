// Stand-in for the game's interop type OrderSetAssignmentPolicyDefinition.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSetAssignmentPolicyDefinition : Order
	{
		public Cyrotor.StaticString PopulationAssignmentPolicyDefinitionName;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SettlementGUID;
	}
}
