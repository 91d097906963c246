// Stand-in for the game's interop type RequestConstructibleResourcePrerequisites.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestConstructibleResourcePrerequisites : Request
	{
		public Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition ConstructibleDefinition;

		public int MajorEmpireIndex;

		public Cyrotor.Mercury.Interop.ResourceAccessInfo[] ResourceAccessInfo;
	}
}
