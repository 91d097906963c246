/*
 * Builds the resource-access prerequisite line for a tooltip, coloring each requirement the empire
 * does not yet meet. Bind formats the target's own prerequisites for the local empire when it has
 * any. Otherwise, for a constructible with a known empire, it starts an effect-mapper request and
 * returns true before any text exists. BindRequestedData later formats that request's result with
 * the same static formatter.
 */
using System.Text;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class ResourcePrerequisiteTooltipBrick : AsyncTooltipBrick<ConstructibleResourcePrerequisiteAsyncOperation>
	{
		[SerializeField]
		private UILabel prerequisitesLines;

		/// <summary>
		/// Static, so every call and every instance share one builder; each call empties it first
		/// and returns a fresh string from ToString.
		/// </summary>
		private static StringBuilder stringBuilder = new StringBuilder();

		public static string FormatResourcePrerequisites(ResourceAccessInfo[] resourceAccessInfos, int resourceAccessInfosLength, int majorEmpireIndex)
		{
			// Resetting the length drops the text of the previous call, so each result holds only
			// this call's entries.
			stringBuilder.Length = 0;
			IDatabase<ResourceDefinition> database = Databases.GetDatabase<ResourceDefinition>(true);
			ref EmpireInfo empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[majorEmpireIndex];
			for (int index = 0; index < resourceAccessInfosLength; index++)
			{
				ref ResourceAccessInfo resourceAccessInfo = ref resourceAccessInfos[index];
				// Entries with an empty name are skipped before any database lookup.
				if (StaticString.IsNullOrEmpty(resourceAccessInfo.ResourceDefinitionName))
				{
					continue;
				}
				// The resource's type, cast to int, is the index into the empire's per-type
				// ResourceInfo array used below.
				int resourceTypeIndex = (int)database.GetValue(resourceAccessInfo.ResourceDefinitionName).ResourceType;
				UIMapper resourceMapper = Utils.DataUtils.GetUIMapper(resourceAccessInfo.ResourceDefinitionName);
				// Entries with no UI mapper or a required level of zero or less add nothing. For
				// example, with levels 2 and 0 only the first appears.
				if (!(resourceMapper == null) && resourceAccessInfo.LevelAccess > 0)
				{
					// For example, an AccessCount of 1 against a LevelAccess of 2 counts as unmet,
					// so the entry is wrapped in the failure color tags.
					bool hasEnoughAccess = empireInfo.ResourceInfo[resourceTypeIndex].AccessCount >= resourceAccessInfo.LevelAccess;
					// Three spaces go between entries, never before the first one, giving text
					// such as "A 2   B 1".
					if (stringBuilder.Length > 0)
					{
						stringBuilder.Append(' ', 3);
					}
					if (!hasEnoughAccess)
					{
						stringBuilder.Append(TextUtils.ColorFormattingFailureBeginTag);
					}
					stringBuilder.Append(resourceMapper.Symbol);
					stringBuilder.Append(" ");
					stringBuilder.Append(Utils.FormatUtils.FormatAmount(resourceAccessInfo.LevelAccess));
					if (!hasEnoughAccess)
					{
						stringBuilder.Append(TextUtils.ColorFormattingEndTag);
					}
				}
			}
			return stringBuilder.ToString();
		}

		public override void Unbind()
		{
			prerequisitesLines.Text = string.Empty;
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			// A provider whose formatted text is empty does not end the method here. It falls
			// through to the constructible branch below.
			if (target is IResourcePrerequisitesProvider resourcePrerequisitesProvider)
			{
				prerequisitesLines.Text = FormatResourcePrerequisites(resourcePrerequisitesProvider.ResourceAccessInfos, resourcePrerequisitesProvider.ResourceAccessInfosCount, Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
				if (!string.IsNullOrEmpty(prerequisitesLines.Text))
				{
					return true;
				}
			}
			if (target is IConstructibleDefinitionProvider constructibleDefinitionProvider)
			{
				ConstructibleDefinition constructibleDefinition = constructibleDefinitionProvider.ConstructibleDefinition;
				if (constructibleDefinition != null && TryFindEmpireIndexFromTarget(target, out var empireIndex))
				{
					IEffectMapperService service = Services.GetService<IEffectMapperService>();
					// The brick reports success now, and the text is filled in later when the
					// request completes.
					TrackAsyncOperation(service.GetConstructibleResourcePrerequisiteAsyncOperation(constructibleDefinition, empireIndex).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
					return true;
				}
			}
			return false;
		}

		protected override bool BindRequestedData(ConstructibleResourcePrerequisiteAsyncOperation asyncOperation)
		{
			// A null access array counts as length zero, so the text is empty and the brick
			// reports nothing to show.
			prerequisitesLines.Text = FormatResourcePrerequisites(asyncOperation.ResourcePrerequisiteRequest.ResourceAccessInfo, asyncOperation.ResourcePrerequisiteRequest.ResourceAccessInfo?.Length ?? 0, asyncOperation.ResourcePrerequisiteRequest.MajorEmpireIndex);
			return !string.IsNullOrEmpty(prerequisitesLines.Text);
		}

		/// <summary>
		/// The empire index comes from an empire-info provider first, and otherwise from an index
		/// provider.
		/// </summary>
		private bool TryFindEmpireIndexFromTarget(object target, out int empireIndex)
		{
			empireIndex = -1;
			if (target is IEmpireInfoProvider empireInfoProvider)
			{
				empireIndex = empireInfoProvider.EmpireInfo.EmpireIndex;
			}
			else if (target is IEmpireIndexProvider empireIndexProvider)
			{
				empireIndex = empireIndexProvider.EmpireIndex;
			}
			// Both the default of -1 and any index at or above the major-empire count return
			// false.
			return empireIndex >= 0 && empireIndex < Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires;
		}
	}
}
