// Stand-in for the game's simulation type BreakdownOptions.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum BreakdownOptions
	{
		None = 0,
		ZeroValue = 1,
	}
}
