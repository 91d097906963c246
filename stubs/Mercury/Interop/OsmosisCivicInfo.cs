// Stand-in for the game's interop type OsmosisCivicInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct OsmosisCivicInfo
	{
		public Cyrotor.Mercury.Interop.LocalizedCostModifierLineCollection ChoiceCostModifierOutput;

		public Cyrotor.Mercury.Interop.EffectEvaluation ChoiceEffectOutput;

		public Cyrotor.Mercury.Interop.SimulationEventEffectInfo[] ChoiceEffectsInfo;

		public string CivicDefinitionName;

		public int CurrentChoiceIndex;

		public Cyrotor.StaticString EffectChoiceName;

		public int ForcedChoiceIndex;

		public Cyrotor.Mercury.Interop.LocalizedCostModifierLineCollection ShakedownCostModifierOutput;

		public Cyrotor.Mercury.Interop.EffectEvaluation ShakedownEffectOutput;
	}
}
