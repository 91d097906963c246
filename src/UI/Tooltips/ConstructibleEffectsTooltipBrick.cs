/*
 * Shows the cost modifiers that apply to a constructible. The effects are computed for a
 * settlement, or for the local empire when no settlement is given. They are fetched asynchronously
 * from the effect mapper service, and the title and description are shown only if some modifier
 * text results.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class ConstructibleEffectsTooltipBrick : EffectBasedTooltipBrick<ConstructibleEffectAsyncOperation>
	{
		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			IConstructibleDefinitionProvider constructibleDefinitionProvider = target as IConstructibleDefinitionProvider;
			if (constructibleDefinitionProvider == null)
			{
				return false;
			}
			Mercury.Data.Simulation.ConstructibleDefinition constructibleDefinition = constructibleDefinitionProvider.ConstructibleDefinition;
			if (constructibleDefinition == null)
			{
				return false;
			}
			// A null context, a context without a settlement GUID, or a zero GUID all leave Zero
			// here. That triggers the fallback to the local empire's simulation entity GUID.
			SimulationEntityGUID settlementSimulationEntityGuid = (context as ISettlementGUIDProvider)?.SettlementGUID ?? SimulationEntityGUID.Zero;
			if (settlementSimulationEntityGuid == SimulationEntityGUID.Zero)
			{
				int empireIndex = Interop.Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
				settlementSimulationEntityGuid = Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex].SimulationEntityGuid;
			}
			IEffectMapperService service = Services.GetService<IEffectMapperService>();
			// The request runs asynchronously and Bind returns true at once. Results come back
			// through OnAsyncOperationCompleted and failures through OnAsyncOperationFailed, and
			// TrackAsyncOperation hands the operation to the base class.
			TrackAsyncOperation(service.GetConstructibleEffects(constructibleDefinition, settlementSimulationEntityGuid).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
			return true;
		}

		protected override bool BindRequestedData(ConstructibleEffectAsyncOperation asyncOperation)
		{
			base.BindRequestedData(asyncOperation);
			// After the base class binds its own data, the cost modifier lines are written into
			// the inherited stringBuilder.
			asyncOperation.LocalizedCostModifierLineCollection.BuildCostModifiersString(stringBuilder);
			bool hasCostModifiers = stringBuilder.Length > 0;
			if (hasCostModifiers)
			{
				description.Text = stringBuilder.ToString();
			}
			// The title field may be unassigned. The title and description are shown only when the
			// builder holds text, yet the method returns true in either case.
			if (title != null)
			{
				title.UITransform.VisibleSelf = hasCostModifiers;
			}
			description.UITransform.VisibleSelf = hasCostModifiers;
			return true;
		}
	}
}
