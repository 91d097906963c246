// Stand-in for the game's interop type RequestResourceEffectEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestResourceEffectEvaluation : Request
	{
		public void Clear()
		{
		}

		public Cyrotor.Mercury.Interop.EffectEvaluation Effects;

		public Cyrotor.FixedPoint NumberOfExploitedDeposit;

		public Cyrotor.FixedPoint NumberOfExploitedDepositForSupremacy;

		public Cyrotor.Mercury.Data.Simulation.ResourceDefinition ResourceDefinition;

		public Cyrotor.FixedPoint TotalNumberOfDeposit;

		public Cyrotor.Mercury.Interop.EffectEvaluation WondrousEffects;

		public int WondrousOwnerEmpireIndex;

		public Cyrotor.StaticString WondrousTechnologyName;
	}
}
