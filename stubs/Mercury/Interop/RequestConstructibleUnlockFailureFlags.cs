// Stand-in for the game's interop type RequestConstructibleUnlockFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestConstructibleUnlockFailureFlags : Request
	{
		public Cyrotor.Mercury.Data.Simulation.ConstructibleDefinition ConstructibleDefinition;

		public int EmpireIndex;

		public Cyrotor.Mercury.Simulation.ConstructionFailureFlags FailureFlags;
	}
}
