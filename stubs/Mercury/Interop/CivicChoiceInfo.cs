// Stand-in for the game's interop type CivicChoiceInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct CivicChoiceInfo
	{
		public Cyrotor.StaticString ChoiceName;

		public Cyrotor.Mercury.Interop.LocalizedCostModifierLineCollection CostModifierOutput;

		public Cyrotor.Mercury.Interop.EffectEvaluation EffectOutput;

		public Cyrotor.StaticString ModifiedIdeologicalAxis;

		public int ModifiedIdeologicalAxisDelta;

		public Cyrotor.Mercury.Interop.SimulationEventEffectInfo[] SimulationEventEffectInfo;
	}
}
