// Stand-in for the game's interop type PreparingNuclearStrikeNotificationData.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class PreparingNuclearStrikeNotificationData
	{
		public object EmpireIndex;

		public object TargetEmpireIndex;

		public object TargetTileIndex;

		public object UnitDefinitionName;

	}
}
