// Stand-in for the game's interop type RequestDiplomaticAbilityEffectEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestDiplomaticAbilityEffectEvaluation : Request
	{
		public Cyrotor.Mercury.Data.Simulation.AgreementCategory Category;

		public int Level;

		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation Output;
	}
}
