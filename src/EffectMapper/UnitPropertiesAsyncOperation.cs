/*
 * Evaluates unit properties either for a unit definition seen from a context entity or for an
 * existing unit given by GUID. The request's UnitProperties is the public UnitPropertiesEvaluation
 * object itself, so the sandbox writes its result there without a copy step, and this class has no
 * Close override. The definition overload first adds descriptor evaluations from the database
 * locally.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.EffectMapper
{
	public class UnitPropertiesAsyncOperation : RequestAsyncOperation
	{
		public UnitPropertiesEvaluation UnitPropertiesEvaluation = new UnitPropertiesEvaluation();

		public EffectEvaluation UnitHealthRegenBreakdown;

		private IDatabase<DescriptorEvaluation> descriptorEvaluationDatabase;

		private RequestUnitPropertiesEvaluation sandboxEvaluationRequest;

		public RequestUnitPropertiesEvaluation Request
		{
			get
			{
				return sandboxEvaluationRequest;
			}
		}

		public UnitPropertiesAsyncOperation(Action<RequestAsyncOperation> dismissedAction)
			: base(dismissedAction)
		{
			descriptorEvaluationDatabase = Databases.GetDatabase<DescriptorEvaluation>(false);
			UnitPropertiesEvaluation.Clear();
			sandboxEvaluationRequest = new RequestUnitPropertiesEvaluation();
			sandboxEvaluationRequest.UnitProperties = UnitPropertiesEvaluation;
		}

		public void Start(UnitDefinition unitDefinition, SimulationEntityGUID contextGuid)
		{
			Start();
			EvaluateEffectsFor(unitDefinition.AllDescriptors);
			sandboxEvaluationRequest.ContextGuid = contextGuid;
			sandboxEvaluationRequest.UnitDefinition = unitDefinition;
			// Each Start overload leaves only one input set on the reused request: this one zeroes
			// UnitGuid, and the GUID overload zeroes ContextGuid and clears UnitDefinition.
			sandboxEvaluationRequest.UnitGuid = SimulationEntityGUID.Zero;
			UnitPropertiesEvaluation.IsNaval = unitDefinition is NavalUnitDefinition || unitDefinition is NavalTransportDefinition;
			// With a zero context nothing is sent to the sandbox. The operation closes at once,
			// holding only the locally added descriptors and the IsNaval flag.
			if (contextGuid == SimulationEntityGUID.Zero)
			{
				Close();
			}
			else
			{
				SendRequestToSandbox(sandboxEvaluationRequest);
			}
		}

		public void Start(SimulationEntityGUID unitGuid)
		{
			Start();
			sandboxEvaluationRequest.ContextGuid = SimulationEntityGUID.Zero;
			sandboxEvaluationRequest.UnitDefinition = null;
			sandboxEvaluationRequest.UnitGuid = unitGuid;
			SendRequestToSandbox(sandboxEvaluationRequest);
		}

		protected override void Reset()
		{
			UnitPropertiesEvaluation.Clear();
			UnitHealthRegenBreakdown.Reset();
			sandboxEvaluationRequest.UnitHealthRegenBreakdown.Clear();
			base.Reset();
		}

		private void EvaluateEffectsFor(Cyrotor.Framework.DatatableElementReference[] descriptorReferences)
		{
			for (int i = 0; i < descriptorReferences.Length; i++)
			{
				// Descriptors with no entry in the database are skipped.
				if (descriptorEvaluationDatabase.TryGetValue(descriptorReferences[i].ElementName, out var value))
				{
					UnitPropertiesEvaluation.Add(value);
				}
			}
		}
	}
}
