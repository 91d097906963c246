// Stand-in for the game's interop type ForwardedResourcesEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class ForwardedResourcesEvaluation
	{
		public Cyrotor.Mercury.Interop.ForwardedResourcesEvaluationInfo[] ForwardedResourcesEvaluationInfos;

		public Cyrotor.FixedPoint TotalMoneyGained;

		public void Fill(ref Cyrotor.Mercury.Interop.ForwardedResourcesEvaluation destination)
		{
			if (destination == null)
			{
				destination = new Cyrotor.Mercury.Interop.ForwardedResourcesEvaluation();
			}
			destination.TotalMoneyGained = this.TotalMoneyGained;
			if (this.ForwardedResourcesEvaluationInfos == null)
			{
				destination.ForwardedResourcesEvaluationInfos = null;
				return;
			}
			if (destination.ForwardedResourcesEvaluationInfos == null || destination.ForwardedResourcesEvaluationInfos.Length != this.ForwardedResourcesEvaluationInfos.Length)
			{
				destination.ForwardedResourcesEvaluationInfos = new Cyrotor.Mercury.Interop.ForwardedResourcesEvaluationInfo[this.ForwardedResourcesEvaluationInfos.Length];
			}
			System.Array.Copy(this.ForwardedResourcesEvaluationInfos, destination.ForwardedResourcesEvaluationInfos, this.ForwardedResourcesEvaluationInfos.Length);
		}
	}
}
