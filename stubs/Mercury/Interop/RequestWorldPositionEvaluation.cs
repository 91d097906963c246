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

		public object DistrictInactiveFlags;

		public Cyrotor.Mercury.Interop.DistrictStatus DistrictStatus;

		public int EmpireIndex;

		public object EntityHealthRatio;

		public object EntityHealthRegen;

		public object FollowRiverCost;

		public object Fortification;

		public object FortificationHealthRatio;

		public object FortificationHealthRegen;

		public Cyrotor.Mercury.Interop.FimsInfo GlobalGains;

		public bool HasHealthRatio;

		public int InfluenceEmpireBits;

		public bool IsFortified;

		public bool IsOutputValid;

		public bool IsStoppable;

		public int MaximumNumberOfTurnBeforeRuin;

		public object MovementCost;

		public bool MovingOnRail;

		public bool MovingOnRiver;

		public bool MovingOnRoad;

		public Cyrotor.StaticString NaturalWonderDefinitionName;

		public object Output;

		public object PropertyBreakdownOutput;

		public Cyrotor.StaticString ResourceGain;

		public Cyrotor.Mercury.Data.Simulation.SettlementStatuses SettlementStatus;

		public Cyrotor.Mercury.WorldPosition TargetPosition;

		public object ZoneOfControlCost;

	}
}
