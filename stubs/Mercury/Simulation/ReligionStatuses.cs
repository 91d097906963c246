// Stand-in for the game's simulation type ReligionStatuses.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public enum ReligionStatuses
	{
		Active = 0,
		Dead = 1,
	}
}
