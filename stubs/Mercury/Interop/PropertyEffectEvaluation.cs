// Stand-in for the game's interop type PropertyEffectEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PropertyEffectEvaluation
	{
		public string TranslationCache;
	}
}
