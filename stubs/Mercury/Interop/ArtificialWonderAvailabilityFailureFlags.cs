// Stand-in for the game's interop type ArtificialWonderAvailabilityFailureFlags.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public static class ArtificialWonderAvailabilityFailureFlags
	{
		public const Cyrotor.Mercury.Simulation.ArtificialWonderFailureFlags Satisfied = Cyrotor.Mercury.Simulation.ArtificialWonderFailureFlags.None;
	}
}
