// Stand-in for the game's interop type RequestNarrativeEventDetails.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestNarrativeEventDetails : Request
	{
		public Cyrotor.Framework.Localization.LocalizedStringParameter[] LocalizedStringParameters;

		public Cyrotor.Mercury.Interop.RequestNarrativeEventDetails.NarrativeEventChoice[] NarrativeEventChoices;

		public ulong NarrativeEventGUID;

		public struct NarrativeEventChoice
		{
			public Cyrotor.Mercury.Simulation.NarrativeEventChoiceEffectResultTypes FailureFlags;

			public Cyrotor.Mercury.Interop.SimulationEventEffectInfo[] EffectInfo;
		}
	}
}
