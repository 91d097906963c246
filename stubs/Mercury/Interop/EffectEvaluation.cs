// Stand-in for the game's interop type EffectEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct EffectEvaluation
	{
		public void BuildEffectsString(System.Text.StringBuilder arg0)
		{
		}

		public int EffectCount;

		public string[] EffectLines;

		public bool IsEmpty;

		public void Reset()
		{
		}

		public string[] SimpleEffectLines;

		public int SimpleEffectsCount;
	}
}
