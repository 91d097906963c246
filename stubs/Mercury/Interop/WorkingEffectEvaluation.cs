// Stand-in for the game's interop type WorkingEffectEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class WorkingEffectEvaluation
	{
		public void Clear()
		{
		}

		public void FillOutputEvaluation(ref Cyrotor.Mercury.Interop.EffectEvaluation arg0)
		{
		}
	}
}
