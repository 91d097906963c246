// Stand-in for the game's interop type RequestNarrativeEventChoiceIdeologyEffects.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestNarrativeEventChoiceIdeologyEffects : Request
	{
		public Cyrotor.Mercury.Interop.IdeologicalAxisInfo[] CurrentAxisInfos;

		public Cyrotor.Mercury.Interop.WorkingCostModifierEvaluation LostCostModifierOutput;

		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation LostEffectOutput;

		public int MajorEmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.NarrativeEventChoice NarrativeEventChoice;

		public Cyrotor.Mercury.Interop.WorkingCostModifierEvaluation NewCostModifierOutput;

		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation NewEffectOutput;

		public Cyrotor.Mercury.Interop.IdeologicalAxisInfo[] PreviewAxisInfos;
	}
}
