// Stand-in for the game's interop type StatusEvaluations.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class StatusEvaluations
	{
		public void FillOutputEvaluation(ref Cyrotor.Mercury.Interop.EffectEvaluation arg0)
		{
		}

		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation LocalizedEffects;
	}
}
