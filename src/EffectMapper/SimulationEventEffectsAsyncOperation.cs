/*
 * Sends a set of simulation event effects to the sandbox for evaluation and exposes the result as
 * an effect evaluation plus localized cost-modifier lines. The two Start overloads run the same
 * steps and differ only in the EmpireIndex they put on the request: -1 for the first, the given
 * major empire index for the second. One request object is created on first use and reused, bound
 * to the two working buffers. Close turns those buffers into the values behind the
 * EffectEvaluation and LocalizedCostModifierLineCollection properties.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.EffectMapper
{
	public class SimulationEventEffectsAsyncOperation : RequestAsyncOperation, IAsyncOperationWithEffectEvaluation
	{
		private EffectEvaluation effectEvaluation;

		private LocalizedCostModifierLineCollection localizedCostModifierLineCollection;

		public EffectEvaluation EffectEvaluation => effectEvaluation;

		public LocalizedCostModifierLineCollection LocalizedCostModifierLineCollection => localizedCostModifierLineCollection;

		/// <summary>
		/// The working buffers are created with the operation and never replaced, so the request's
		/// references to them stay valid across runs.
		/// </summary>
		private WorkingEffectEvaluation workingEffectEvaluation = new WorkingEffectEvaluation();

		private WorkingCostModifiersEvaluation workingCostModifierEvaluation = new WorkingCostModifiersEvaluation();

		private RequestSimulationEventEffectsEvaluation sandboxEvaluationRequest;

		public SimulationEventEffectsAsyncOperation(Action<RequestAsyncOperation> dismissedAction)
			: base(dismissedAction)
		{
		}

		public void Start(SimulationEventEffect[] simulationEventEffects, Cyrotor.Framework.IDatatableElement context = null)
		{
			Start();
			workingEffectEvaluation.Clear();
			workingCostModifierEvaluation.Clear();
			CreateRequestIfNecessary();
			sandboxEvaluationRequest.EmpireIndex = -1;
			// A null effect array counts as zero effects, so the request array is resized to
			// length 0 and nothing is copied.
			int effectCount = ((simulationEventEffects != null) ? simulationEventEffects.Length : 0);
			// Array.Resize allocates only when the length changes. For example, 4 effects after an
			// earlier run of 2 gives a new 4-slot array, and the copy then fills all 4 slots.
			Array.Resize(ref sandboxEvaluationRequest.SimulationEventEffects, effectCount);
			if (effectCount > 0)
			{
				Array.Copy(simulationEventEffects, (Array)sandboxEvaluationRequest.SimulationEventEffects, effectCount);
			}
			SendRequestToSandbox(sandboxEvaluationRequest);
		}

		public void Start(SimulationEventEffect[] simulationEventEffects, int majorEmpireIndex)
		{
			Start();
			workingEffectEvaluation.Clear();
			workingCostModifierEvaluation.Clear();
			CreateRequestIfNecessary();
			sandboxEvaluationRequest.EmpireIndex = majorEmpireIndex;
			int effectCount = ((simulationEventEffects != null) ? simulationEventEffects.Length : 0);
			Array.Resize(ref sandboxEvaluationRequest.SimulationEventEffects, effectCount);
			if (effectCount > 0)
			{
				Array.Copy(simulationEventEffects, (Array)sandboxEvaluationRequest.SimulationEventEffects, effectCount);
			}
			SendRequestToSandbox(sandboxEvaluationRequest);
		}

		protected override void Reset()
		{
			effectEvaluation.Reset();
			base.Reset();
		}

		protected override void Close()
		{
			// The buffers are converted before base.Close, so the properties already hold the
			// results when the base close logic runs.
			workingEffectEvaluation.FillOutputEvaluation(ref effectEvaluation);
			workingCostModifierEvaluation.FillOutput(ref localizedCostModifierLineCollection);
			base.Close();
		}

		private void CreateRequestIfNecessary()
		{
			if (sandboxEvaluationRequest == null)
			{
				sandboxEvaluationRequest = new RequestSimulationEventEffectsEvaluation();
				sandboxEvaluationRequest.EffectOutput = workingEffectEvaluation;
				sandboxEvaluationRequest.CostModifierOutput = workingCostModifierEvaluation;
			}
		}
	}
}
