// Stand-in for the game's interop type RequestWorldPositionEvaluation.
using System;
using System.Collections.Generic;

namespace Cyrotor.Mercury.Interop
{
	public partial class RequestWorldPositionEvaluation : Request
	{
		public bool CanGoThrough;

		public int CurrentNumberOfTurnBeforeRuin;

		public Cyrotor.StaticString DistrictConstructibleDefinitionName;

		public Cyrotor.Mercury.Data.Simulation.DistrictInactiveFlags DistrictInactiveFlags;

		public Cyrotor.Mercury.Interop.DistrictStatus DistrictStatus;

		public int EmpireIndex;

		public Cyrotor.FixedPoint EntityHealthRatio;

		public Cyrotor.FixedPoint EntityHealthRegen;

		public Cyrotor.FixedPoint FollowRiverCost;

		public Cyrotor.FixedPoint Fortification;

		public Cyrotor.FixedPoint FortificationHealthRatio;

		public Cyrotor.FixedPoint FortificationHealthRegen;

		public Cyrotor.Mercury.Interop.FimsInfo GlobalGains;

		public bool HasHealthRatio;

		public int InfluenceEmpireBits;

		public bool IsFortified;

		public bool IsOutputValid;

		public bool IsStoppable;

		public int MaximumNumberOfTurnBeforeRuin;

		public Cyrotor.FixedPoint MovementCost;

		public bool MovingOnRail;

		public bool MovingOnRiver;

		public bool MovingOnRoad;

		public Cyrotor.StaticString NaturalWonderDefinitionName;

		public Cyrotor.Mercury.Interop.WorkingEffectEvaluation Output;

		public Cyrotor.Mercury.Interop.PropertyBreakdownOutput PropertyBreakdownOutput;

		public Cyrotor.StaticString ResourceGain;

		public Cyrotor.Mercury.Data.Simulation.SettlementStatuses SettlementStatus;

		public Cyrotor.Mercury.WorldPosition TargetPosition;

		public Cyrotor.FixedPoint ZoneOfControlCost;
	}
}
