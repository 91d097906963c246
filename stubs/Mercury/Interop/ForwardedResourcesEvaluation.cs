// Stand-in for the game's interop type ForwardedResourcesEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ForwardedResourcesEvaluation
	{
		public Cyrotor.Mercury.Interop.ForwardedResourcesEvaluationInfo[] ForwardedResourcesEvaluationInfos;

		public Cyrotor.FixedPoint TotalMoneyGained;
	}
}
