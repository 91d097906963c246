// Stand-in for the game's interop type EditorOrderSetArmyMission.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class EditorOrderSetArmyMission : EditorOrder
	{
		public Cyrotor.Mercury.Data.Simulation.ArmyMissionTypes ArmyMissionType;

		public int ArmyTileIndex;

		public ulong TargetGuid;

		public int TargetIndex;

		public int TargetTileIndex;
	}
}
