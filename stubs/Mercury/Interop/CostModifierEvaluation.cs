// Stand-in for the game's interop type CostModifierEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CostModifierEvaluation
	{
		public string[] TranslationCache;

	}
}
