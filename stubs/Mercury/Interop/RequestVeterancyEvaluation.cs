// Stand-in for the game's interop type RequestVeterancyEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestVeterancyEvaluation : Request
	{
		public object AlreadyAppliedEffects;

		public Cyrotor.FixedPoint CurrentExperience;

		public Cyrotor.FixedPoint CurrentVeterancyLevel;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID Guid;

		public bool IsMaxLevel;

		public Cyrotor.FixedPoint LowerExperienceThreshold;

		public object NextEffectToBeUnlocked;

		public Cyrotor.FixedPoint UpperExperienceThreshold;
	}
}
