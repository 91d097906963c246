/*
 * Shows the effects of one or more status categories on a simulation entity. Bind requests the
 * effects for the entity's category names. BindRequestedData uses one label when one category
 * comes back. For several, it uses one row per category, cloned from a sample row, hiding rows
 * left over from earlier, larger results.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class StatusCategoryEffectsTooltipBrick : AsyncTooltipBrick<StatusInfosEffectsAsyncOperation>
	{
		[SerializeField]
		private UITransform singleStatusCategoryEffectsGroup;

		[SerializeField]
		private UILabel singleStatusCategoryEffectsLabel;

		[SerializeField]
		private UITransform statusCategoriesGroup;

		[SerializeField]
		private StatusCategoryEffectsTooltipBrick_StatusCategory statusCategorySample;

		/// <summary>
		/// The cache of row components is not serialized. It is rebuilt whenever more rows are
		/// needed than it holds.
		/// </summary>
		[NonSerialized]
		private StatusCategoryEffectsTooltipBrick_StatusCategory[] allStatusCategories;

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			if (!(target is IStatusEntityProvider statusEntityProvider))
			{
				return false;
			}
			if (!statusEntityProvider.SimulationEntityGUID.IsValid)
			{
				return false;
			}
			// A null or empty category-name array hides the brick without making a request.
			if ((statusEntityProvider.StatusCategoriesNames?.Length ?? 0) <= 0)
			{
				return false;
			}
			IEffectMapperService service = Services.GetService<IEffectMapperService>();
			TrackAsyncOperation(service.GetStatusEffects(statusEntityProvider.SimulationEntityGUID, statusEntityProvider.StatusCategoriesNames).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
			return true;
		}

		protected override bool BindRequestedData(StatusInfosEffectsAsyncOperation request)
		{
			int statusCategoriesCount = request.StatusCategoriesCount;
			// A result with no categories hides the brick.
			if (statusCategoriesCount <= 0)
			{
				return false;
			}
			// Exactly one category uses the single label and hides the multi-row group. The
			// reverse holds for two or more.
			bool isSingleCategory = statusCategoriesCount == 1;
			singleStatusCategoryEffectsGroup.UITransform.VisibleSelf = isSingleCategory;
			statusCategoriesGroup.UITransform.VisibleSelf = !isSingleCategory;
			if (isSingleCategory)
			{
				Utils.GameUtils.StringBuilder.Clear();
				// In the single case, only index 0 is read, and the brick hides when the built
				// text is empty.
				request.EffectEvaluations[0].BuildEffectsString(Utils.GameUtils.StringBuilder);
				request.LocalizedCostModifierLineCollections[0].BuildCostModifiersString(Utils.GameUtils.StringBuilder);
				singleStatusCategoryEffectsLabel.Text = Utils.GameUtils.StringBuilder.ToString();
				return Utils.GameUtils.StringBuilder.Length > 0;
			}
			int availableCount = allStatusCategories?.Length ?? 0;
			if (availableCount < statusCategoriesCount)
			{
				// The group reserves rows from the sample, then the cache is re-read from its
				// children so it matches what now exists.
				statusCategoriesGroup.ReserveChildren(statusCategoriesCount, statusCategorySample.transform, "Item");
				allStatusCategories = statusCategoriesGroup.GetComponentsInChildren<StatusCategoryEffectsTooltipBrick_StatusCategory>();
				availableCount = allStatusCategories.Length;
			}
			int i;
			// Each of the first statusCategoriesCount rows gets the matching name, evaluation and
			// cost collection by index, passed by ref.
			for (i = 0; i < statusCategoriesCount; i++)
			{
				ref EffectEvaluation effectEvaluation = ref request.EffectEvaluations[i];
				ref LocalizedCostModifierLineCollection costModifierLineCollection = ref request.LocalizedCostModifierLineCollections[i];
				StatusCategoryEffectsTooltipBrick_StatusCategory statusCategory = allStatusCategories[i];
				statusCategory.Refresh(request.StatusCategoryNames.Data[i], ref effectEvaluation, ref costModifierLineCollection);
				statusCategory.UITransform.VisibleSelf = true;
			}
			// With 5 cached rows and 3 categories, rows 3 and 4 are hidden rather than destroyed.
			for (; i < availableCount; i++)
			{
				allStatusCategories[i].UITransform.VisibleSelf = false;
			}
			return true;
		}
	}
}
