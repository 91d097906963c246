// Stand-in for the game's interop type RequestNarrativeEventDetails.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestNarrativeEventDetails : Request
	{
		public bool LocalizedStringParameters;

		public object NarrativeEventChoices;

		public ulong NarrativeEventGUID;
	}
}
