// Stand-in for the game's interop type ForwardedResourcesEvaluationInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ForwardedResourcesEvaluationInfo
	{
		public Cyrotor.FixedPoint MoneyGained;

		public int NumberOfForwardedAccesses;

		public Cyrotor.Mercury.Interop.WorkingForwardedResourcesBreakdown.ResourceCategory ResourceCategory;

		public Cyrotor.StaticString ResourceDefinitionName;
	}
}
