// Stand-in for the game's interop type RequestNarrativeEventChoiceIdeologyEffects.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestNarrativeEventChoiceIdeologyEffects : Request
	{
		public Cyrotor.Mercury.Interop.IdeologicalAxisInfo[] CurrentAxisInfos;

		public object LostCostModifierOutput;

		public object LostEffectOutput;

		public int MajorEmpireIndex;

		public Cyrotor.Mercury.Data.Simulation.NarrativeEventChoice NarrativeEventChoice;

		public object NewCostModifierOutput;

		public object NewEffectOutput;

		public Cyrotor.Mercury.Interop.IdeologicalAxisInfo[] PreviewAxisInfos;
	}
}
