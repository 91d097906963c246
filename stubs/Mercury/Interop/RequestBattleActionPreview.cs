// Stand-in for the game's interop type RequestBattleActionPreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBattleActionPreview : Request
	{
		public Cyrotor.Mercury.Simulation.DamageResult[] AllDamageResults;

		public Cyrotor.Mercury.Interop.ForecastCombatStrength AttackerCombatStrength;

		public ulong BattleGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleUnitGUID;

		public void Clear()
		{
		}

		public int DamageResultsCount;

		public Cyrotor.Mercury.WorldPosition Destination;

		public int ForcedPenultimateStepIndex;

		public Cyrotor.Mercury.Interop.ForecastCombatStrength TargetDistrictCombatStrength;

		public Cyrotor.Mercury.Interop.ForecastCombatStrength TargetUnitCombatStrength;

		public Cyrotor.Mercury.Interop.RequestBattleActionPreview.TypeFlag Type;
	}
}
