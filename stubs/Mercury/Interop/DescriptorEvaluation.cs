// Stand-in for the game's interop type DescriptorEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class DescriptorEvaluation : Cyrotor.Framework.IDatatableElement
	{
		public Cyrotor.StaticString Name { get; set; }

		public Cyrotor.Mercury.Interop.PropertyEffectEvaluation[] PropertyEffectEvaluations;
	}
}
