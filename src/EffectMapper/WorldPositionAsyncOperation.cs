/*
 * Queries the sandbox about one world position and exposes the answer as public fields plus an
 * effect breakdown. The constructor creates a single request that every Start reuses. Start clears
 * the request's two output buffers, sets the target position and sends the request. Close copies
 * each result from the request into the field of the same name, then fills the effect evaluation
 * from one of the two buffers. Reset here clears only the effect evaluation; the copied fields
 * keep the values of the last Close.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.EffectMapper
{
	public class WorldPositionAsyncOperation : RequestAsyncOperation, IAsyncOperationWithEffectEvaluation
	{
		/// <summary>
		/// Each field from here to MaximumNumberOfTurnBeforeRuin is written only in Close, from the
		/// request member of the same name (GlobalGain comes from GlobalGains).
		/// </summary>
		public FimsInfo GlobalGain;

		public Cyrotor.StaticString ResourceGain;

		public int EmpireIndex;

		public int InfluenceEmpireBits;

		public Cyrotor.FixedPoint MovementCost;

		public bool CanGoThrough;

		public bool IsStoppable;

		public bool MovingOnRoad;

		public bool MovingOnRail;

		public bool MovingOnRiver;

		public Cyrotor.FixedPoint FollowRiverCost;

		public Cyrotor.FixedPoint ZoneOfControlCost;

		public bool HasHealthRatio;

		public Cyrotor.FixedPoint EntityHealthRatio;

		public Cyrotor.FixedPoint EntityHealthRegen;

		public bool IsFortified;

		public Cyrotor.FixedPoint Fortification;

		public Cyrotor.FixedPoint FortificationHealthRatio;

		public Cyrotor.FixedPoint FortificationHealthRegen;

		public Cyrotor.StaticString NaturalWonderDefinitionName;

		public Cyrotor.StaticString DistrictConstructibleDefinitionName;

		public SettlementStatuses SettlementStatus;

		public DistrictStatus DistrictStatus;

		public DistrictInactiveFlags DistrictInactiveFlags;

		public int CurrentNumberOfTurnBeforeRuin;

		public int MaximumNumberOfTurnBeforeRuin;

		private EffectEvaluation effectEvaluation;

		private RequestWorldPositionEvaluation sandboxEvaluationRequest;

		public EffectEvaluation EffectEvaluation => effectEvaluation;

		public WorldPositionAsyncOperation(Action<RequestAsyncOperation> dismissedAction)
			: base(dismissedAction)
		{
			sandboxEvaluationRequest = new RequestWorldPositionEvaluation();
		}

		public void Start(WorldPosition worldPosition)
		{
			Start();
			// Both buffers are cleared because Close may read either one, chosen per run. Clearing
			// only one could leave an earlier position's results in the other.
			sandboxEvaluationRequest.Output.Clear();
			sandboxEvaluationRequest.PropertyBreakdownOutput.Clear();
			sandboxEvaluationRequest.TargetPosition = worldPosition;
			SendRequestToSandbox(sandboxEvaluationRequest);
		}

		protected override void Reset()
		{
			base.Reset();
			effectEvaluation.Reset();
		}

		protected override void Close()
		{
			// The values are copied out because the next Start writes to the same request object
			// again, so these fields keep this run's answer.
			GlobalGain = sandboxEvaluationRequest.GlobalGains;
			ResourceGain = sandboxEvaluationRequest.ResourceGain;
			EmpireIndex = sandboxEvaluationRequest.EmpireIndex;
			InfluenceEmpireBits = sandboxEvaluationRequest.InfluenceEmpireBits;
			MovementCost = sandboxEvaluationRequest.MovementCost;
			CanGoThrough = sandboxEvaluationRequest.CanGoThrough;
			IsStoppable = sandboxEvaluationRequest.IsStoppable;
			MovingOnRoad = sandboxEvaluationRequest.MovingOnRoad;
			MovingOnRail = sandboxEvaluationRequest.MovingOnRail;
			MovingOnRiver = sandboxEvaluationRequest.MovingOnRiver;
			FollowRiverCost = sandboxEvaluationRequest.FollowRiverCost;
			ZoneOfControlCost = sandboxEvaluationRequest.ZoneOfControlCost;
			HasHealthRatio = sandboxEvaluationRequest.HasHealthRatio;
			EntityHealthRatio = sandboxEvaluationRequest.EntityHealthRatio;
			EntityHealthRegen = sandboxEvaluationRequest.EntityHealthRegen;
			IsFortified = sandboxEvaluationRequest.IsFortified;
			Fortification = sandboxEvaluationRequest.Fortification;
			FortificationHealthRatio = sandboxEvaluationRequest.FortificationHealthRatio;
			FortificationHealthRegen = sandboxEvaluationRequest.FortificationHealthRegen;
			NaturalWonderDefinitionName = sandboxEvaluationRequest.NaturalWonderDefinitionName;
			DistrictConstructibleDefinitionName = sandboxEvaluationRequest.DistrictConstructibleDefinitionName;
			SettlementStatus = sandboxEvaluationRequest.SettlementStatus;
			DistrictStatus = sandboxEvaluationRequest.DistrictStatus;
			DistrictInactiveFlags = sandboxEvaluationRequest.DistrictInactiveFlags;
			CurrentNumberOfTurnBeforeRuin = sandboxEvaluationRequest.CurrentNumberOfTurnBeforeRuin;
			MaximumNumberOfTurnBeforeRuin = sandboxEvaluationRequest.MaximumNumberOfTurnBeforeRuin;
			// IsOutputValid picks the source: true fills from the effect output, false from the
			// property breakdown output. Only one of them writes effectEvaluation per Close.
			if (sandboxEvaluationRequest.IsOutputValid)
			{
				sandboxEvaluationRequest.Output.FillOutputEvaluation(ref effectEvaluation);
			}
			else
			{
				sandboxEvaluationRequest.PropertyBreakdownOutput.FillOutput(ref effectEvaluation);
			}
			base.Close();
		}
	}
}
