// Stand-in for the game's interop type CostModifierEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class CostModifierEvaluation : Cyrotor.Framework.IDatatableElement
	{
		public Cyrotor.StaticString Name { get; set; }

		public string[] TranslationCache;
	}
}
