// Stand-in for the game's interop type RequestBattleWorldPositionEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestBattleWorldPositionEvaluation : Request
	{
		public Cyrotor.Mercury.Interop.DistrictStatus DistrictStatus;

		public Cyrotor.FixedPoint EntityHealthRatio;

		public Cyrotor.FixedPoint EntityHealthRegen;

		public Cyrotor.FixedPoint FortificationHealthRatio;

		public Cyrotor.FixedPoint FortificationHealthRegen;

		public bool HasHealthRatio;

		public bool IsFortified;

		public bool IsRiver;

		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation Output;

		public Cyrotor.Mercury.Interop.PropertyBreakdownOutput PropertyBreakdownOutput;

		public Cyrotor.Mercury.WorldPosition TargetPosition;

		public Cyrotor.StaticString TerrainTypeDefinitionName;
	}
}
