// Stand-in for the game's interop type RequestUnlockEmpireBonusEffectEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestUnlockEmpireBonusEffectEvaluation : Request
	{
		public Cyrotor.StaticString DescriptorName;

		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation Output;
	}
}
