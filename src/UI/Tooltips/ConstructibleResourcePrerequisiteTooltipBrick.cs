/*
 * Lists the resources an empire needs before it can build a constructible. Bind resolves the
 * definition and a major-empire index from the target, then starts an asynchronous effect mapper
 * operation. BindRequestedData formats the returned resource access info and shows the brick only
 * if the resulting text is not empty.
 */
using System.Text;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class ConstructibleResourcePrerequisiteTooltipBrick : AsyncTooltipBrick<ConstructibleResourcePrerequisiteAsyncOperation>
	{
		private StringBuilder stringBuilder = new StringBuilder();

		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel prerequisitesLines;

		protected override bool Bind(string message, object target, object context)
		{
			if (!base.Bind(message, target, context))
			{
				return false;
			}
			IConstructibleDefinitionProvider constructibleDefinitionProvider = target as IConstructibleDefinitionProvider;
			if (constructibleDefinitionProvider == null)
			{
				return false;
			}
			ConstructibleDefinition constructibleDefinition = constructibleDefinitionProvider.ConstructibleDefinition;
			if (constructibleDefinition == null)
			{
				return false;
			}
			// The value -1 marks an unknown empire. If the target implements both interfaces,
			// IEmpireIndexProvider wins because it is checked second.
			int empireIndex = -1;
			if (target is IEmpireInfoProvider empireInfoProvider)
			{
				empireIndex = empireInfoProvider.EmpireInfo.EmpireIndex;
			}
			if (target is IEmpireIndexProvider empireIndexProvider)
			{
				empireIndex = empireIndexProvider.EmpireIndex;
			}
			// The index must lie in [0, NumberOfMajorEmpires). An unresolved index, or one at or
			// beyond the major-empire count, produces no tooltip.
			if (empireIndex < 0 || empireIndex >= Mercury.Interop.Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires)
			{
				return false;
			}
			IEffectMapperService service = Framework.Services.GetService<IEffectMapperService>();
			TrackAsyncOperation(service.GetConstructibleResourcePrerequisiteAsyncOperation(constructibleDefinition, empireIndex).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
			return true;
		}

		protected override bool BindRequestedData(ConstructibleResourcePrerequisiteAsyncOperation asyncOperation)
		{
			// A null ResourceAccessInfo array is passed with a count of 0. If the formatter then
			// returns empty text, the method returns false and the brick is hidden.
			prerequisitesLines.Text = ResourcePrerequisiteTooltipBrick.FormatResourcePrerequisites(asyncOperation.ResourcePrerequisiteRequest.ResourceAccessInfo, asyncOperation.ResourcePrerequisiteRequest.ResourceAccessInfo?.Length ?? 0, asyncOperation.ResourcePrerequisiteRequest.MajorEmpireIndex);
			return !string.IsNullOrEmpty(prerequisitesLines.Text);
		}
	}
}
