// Stand-in for the game's interop type RequestVeterancyEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestVeterancyEvaluation : Request
	{
		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation AlreadyAppliedEffects;

		public Cyrotor.FixedPoint CurrentExperience;

		public Cyrotor.FixedPoint CurrentVeterancyLevel;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID Guid;

		public bool IsMaxLevel;

		public Cyrotor.FixedPoint LowerExperienceThreshold;

		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation NextEffectToBeUnlocked;

		public Cyrotor.FixedPoint UpperExperienceThreshold;
	}
}
