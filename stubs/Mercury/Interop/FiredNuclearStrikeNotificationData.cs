// Stand-in for the game's interop type FiredNuclearStrikeNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct FiredNuclearStrikeNotificationData
	{
		public int EmpireIndex;

		public int TargetEmpireIndex;

		public int TargetTileIndex;

		public Cyrotor.StaticString UnitDefinitionName;
	}
}
