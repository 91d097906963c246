// Stand-in for the game's interop type ForwardedResourcesEvaluationInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ForwardedResourcesEvaluationInfo
	{
		public Cyrotor.Mercury.FixedPoint MoneyGained;

		public int NumberOfForwardedAccesses;

		public object ResourceCategory;

		public Cyrotor.StaticString ResourceDefinitionName;

	}
}
