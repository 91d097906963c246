// Stand-in for the game's interop type BattlePreviewUnitInfo.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial struct BattlePreviewUnitInfo
	{
		public ulong BattleUnitGuid;

		public int EmpireIndex;

		public float HealthRatio;

		public Cyrotor.StaticString UnitDefinitionName;

		public Cyrotor.StaticString UnitNavalTransportDefinitionName;

		public Cyrotor.StaticString VisualAffinityName;

		public Cyrotor.Mercury.WorldPosition WorldPosition;
	}
}
