// Stand-in for the game's simulation type DamageResult.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Simulation
{
	public partial struct DamageResult
	{
		public Cyrotor.Mercury.Simulation.Damage Damage;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID Defender;
	}
}
