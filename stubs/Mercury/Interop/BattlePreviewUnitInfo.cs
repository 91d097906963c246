// Stand-in for the game's interop type BattlePreviewUnitInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattlePreviewUnitInfo
	{
		public ulong BattleUnitGuid;

		public int EmpireIndex;

		public Cyrotor.Mercury.FixedPoint HealthRatio;

		public object UnitDefinitionName;

		public object UnitNavalTransportDefinitionName;

		public object VisualAffinityName;

		public Cyrotor.Mercury.WorldPosition WorldPosition;

	}
}
