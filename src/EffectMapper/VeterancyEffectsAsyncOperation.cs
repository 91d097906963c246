/*
 * Fetches a unit's veterancy effects: those already applied and the next one to be unlocked. The
 * public request object holds both working buffers. Start sets the unit GUID and sends the
 * request, and Close converts each buffer into its own public EffectEvaluation.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;

namespace Cyrotor.Mercury.EffectMapper
{
	public class VeterancyEffectsAsyncOperation : RequestAsyncOperation
	{
		public EffectEvaluation AlreadyAppliedEffectsEffectEvaluation;

		public EffectEvaluation NextEffectToBeUnlockedEffectEvaluation;

		public RequestVeterancyEvaluation VeterancyEvaluation = new RequestVeterancyEvaluation();

		public VeterancyEffectsAsyncOperation(Action<RequestAsyncOperation> dismissedAction)
			: base(dismissedAction)
		{
		}

		public void Start(Cyrotor.Mercury.Simulation.SimulationEntityGUID unitGuid)
		{
			VeterancyEvaluation.Guid = unitGuid;
			Start();
			SendRequestToSandbox(VeterancyEvaluation);
		}

		/// <summary>
		/// The base reset runs first. Then both outputs, the request GUID and both request buffers
		/// are cleared, so the reused request keeps nothing from the previous unit.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();
			AlreadyAppliedEffectsEffectEvaluation.Reset();
			NextEffectToBeUnlockedEffectEvaluation.Reset();
			VeterancyEvaluation.Guid = Cyrotor.Mercury.Simulation.SimulationEntityGUID.Zero;
			VeterancyEvaluation.AlreadyAppliedEffects.Clear();
			VeterancyEvaluation.NextEffectToBeUnlocked.Clear();
		}

		protected override void Close()
		{
			VeterancyEvaluation.AlreadyAppliedEffects.FillOutputEvaluation(ref AlreadyAppliedEffectsEffectEvaluation);
			VeterancyEvaluation.NextEffectToBeUnlocked.FillOutputEvaluation(ref NextEffectToBeUnlockedEffectEvaluation);
			base.Close();
		}
	}
}
