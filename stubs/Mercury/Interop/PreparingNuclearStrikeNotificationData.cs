// Stand-in for the game's interop type PreparingNuclearStrikeNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct PreparingNuclearStrikeNotificationData
	{
		public int EmpireIndex;

		public int TargetEmpireIndex;

		public int TargetTileIndex;

		public Cyrotor.StaticString UnitDefinitionName;
	}
}
