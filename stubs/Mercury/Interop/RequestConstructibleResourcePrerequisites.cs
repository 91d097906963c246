// Stand-in for the game's interop type RequestConstructibleResourcePrerequisites.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestConstructibleResourcePrerequisites : Request
	{
		public object ConstructibleDefinition;

		public int MajorEmpireIndex;

		public Cyrotor.Mercury.Interop.ResourceAccessInfo[] ResourceAccessInfo;

	}
}
