// Stand-in for the game's interop type ForecastCombatStrength.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct ForecastCombatStrength : IInfoWithSimulationEntityGUID
	{
		public Cyrotor.FixedPoint CombatStrength;

		public Cyrotor.Mercury.Interop.AttackForecastPropertyBreakdownOutput CombatStrengthBreakdown;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID SimulationEntityGUID { get; set; }

		public void CopyTo(ref ForecastCombatStrength destination)
		{
			destination = this;
		}
	}
}
