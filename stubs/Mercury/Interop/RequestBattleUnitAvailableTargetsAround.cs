// Stand-in for the game's interop type RequestBattleUnitAvailableTargetsAround.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBattleUnitAvailableTargetsAround : Request
	{
		public int AvailableTargetCount;

		public Cyrotor.Mercury.Data.Presentation.AvailableTargetAt[] AvailableTargets;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleUnitGUID;

		public int BattleUnitTileIndex;

		public Cyrotor.Mercury.Interop.TargetQualification TargetQualification;
	}
}
