/*
 * Shows the effects of a simulation event. Bind takes the event's effects from the target, or else
 * from the context, and requests an evaluation, scoped to an empire when the target supplies an
 * index. BindRequestedData writes the effect lines and then the cost-modifier lines into the
 * per-instance builder, and shows the label only if text resulted.
 */
using System.Text;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class SimulationEventEffectsTooltipBrick : AsyncTooltipBrick<SimulationEventEffectsAsyncOperation>
	{
		[SerializeField]
		private UILabel effectsLabel;

		private StringBuilder stringBuilder = new StringBuilder();

		public override void Unbind()
		{
			// Clearing the builder here, as well as in Bind, keeps stale text out of the next
			// evaluation.
			stringBuilder.Length = 0;
			effectsLabel.UITransform.VisibleSelf = false;
			effectsLabel.Text = string.Empty;
			base.Unbind();
		}

		protected override void Load()
		{
			// The label is loaded before the base load runs.
			effectsLabel.LoadIfNecessary();
			base.Load();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			if (!(target is ISimulationEventEffectsProvider simulationEventEffectsProvider))
			{
				simulationEventEffectsProvider = context as ISimulationEventEffectsProvider;
				if (simulationEventEffectsProvider == null)
				{
					return false;
				}
			}
			// A provider with null effects gives nothing to evaluate, so the brick is hidden.
			if (simulationEventEffectsProvider.SimulationEventEffects == null)
			{
				return false;
			}
			// Only the target can supply the empire index. With no index provider the value stays
			// -1 and the evaluation below is requested without an empire.
			int empireIndex = -1;
			if (target is IEmpireIndexProvider empireIndexProvider)
			{
				empireIndex = empireIndexProvider.EmpireIndex;
			}
			stringBuilder.Clear();
			// The label is made visible before the result arrives. BindRequestedData hides it
			// again if the text is empty.
			effectsLabel.UITransform.VisibleSelf = true;
			IEffectMapperService service = Services.GetService<IEffectMapperService>();
			if (empireIndex >= 0)
			{
				TrackAsyncOperation(service.GetSimulationEventEffectsEvaluation(simulationEventEffectsProvider.SimulationEventEffects, empireIndex).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
			}
			else
			{
				TrackAsyncOperation(service.GetSimulationEventEffectsEvaluation(simulationEventEffectsProvider.SimulationEventEffects).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
			}
			return true;
		}

		protected override bool BindRequestedData(SimulationEventEffectsAsyncOperation request)
		{
			request.EffectEvaluation.BuildEffectsString(stringBuilder);
			request.LocalizedCostModifierLineCollection.BuildCostModifiersString(stringBuilder);
			effectsLabel.Text = stringBuilder.ToString();
			effectsLabel.UITransform.VisibleSelf = stringBuilder.Length > 0;
			// The brick stays shown even when the label ends up hidden.
			return true;
		}
	}
}
