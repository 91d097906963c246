// Stand-in for the game's interop type RequestStatusInfosEffectsPreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestStatusInfosEffectsPreview : Request
	{
		public Cyrotor.Mercury.Interop.WorkingCostModifiersEvaluation CostModifierOutput;

		public Cyrotor.Mercury.Interop.StatusEvaluations Output;

		public Cyrotor.StaticString StatusDefinitionName;

		public int StatusDuration;
	}
}
