// Stand-in for the game's interop type OrderSetAssignmentPolicyExpert.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class OrderSetAssignmentPolicyExpert : Order
	{
		public OrderSetAssignmentPolicyExpert()
		{
		}

		public OrderSetAssignmentPolicyExpert(object settlementGUID, Cyrotor.Mercury.Data.Simulation.WorkplaceTypes[] expertPolicyWorkingArray)
		{
		}
	}
}
