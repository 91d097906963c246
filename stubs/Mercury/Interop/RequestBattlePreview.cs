// Stand-in for the game's interop type RequestBattlePreview.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBattlePreview : Request
	{
		public Cyrotor.Mercury.Interop.BattleGroupPreview AttackerBattleGroupPreview;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID AttackerGUID;

		public Cyrotor.Mercury.WorldPosition AttackerPosition;

		public System.Collections.Generic.List<Cyrotor.Mercury.WorldPosition> BattleArea;

		public Cyrotor.Mercury.Interop.BattleCapturePoint[] BattleCapturePoints;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID BattleGUID;

		public void Clear()
		{
		}

		public Cyrotor.Mercury.Interop.BattleGroupPreview DefenderBattleGroupPreview;

		public Cyrotor.Mercury.Simulation.SimulationEntityGUID DefenderGUID;

		public Cyrotor.Mercury.WorldPosition DefenderPosition;

		public bool IsFinished;

		public bool IsValid;

		public System.Collections.Generic.IEnumerable<int> LockedArmyInfoIndexes;
	}
}
