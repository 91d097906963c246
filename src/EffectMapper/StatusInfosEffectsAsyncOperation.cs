/*
 * Evaluates the status effects of one simulation entity for a list of status categories, keeping
 * one result slot per category. Start sizes four parallel arrays to the category count and creates
 * or clears a working status evaluation and cost-modifier evaluation in each slot. It then sends a
 * reused request that points at those working arrays. Close converts slot i of each working array
 * into EffectEvaluations[i] and LocalizedCostModifierLineCollections[i], so each index lines up
 * with StatusCategoryNames. Reset empties the public outputs and sets StatusCategoriesCount to 0.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;

namespace Cyrotor.Mercury.EffectMapper
{
	public class StatusInfosEffectsAsyncOperation : RequestAsyncOperation
	{
		public ListOfStruct<Cyrotor.StaticString> StatusCategoryNames;

		public EffectEvaluation[] EffectEvaluations;

		public LocalizedCostModifierLineCollection[] LocalizedCostModifierLineCollections;

		/// <summary>
		/// Holds the length that Start last resized the four arrays to. Start compares it with the
		/// new category count to decide whether to resize.
		/// </summary>
		public int StatusCategoriesCount;

		private StatusEvaluations[] workingEffectEvaluations;

		private WorkingCostModifiersEvaluation[] workingCostModifierEvaluations;

		private RequestStatusInfosEffectsEvaluation sandboxEvaluationRequest;

		public StatusInfosEffectsAsyncOperation(Action<RequestAsyncOperation> dismissedAction)
			: base(dismissedAction)
		{
		}

		public void Start(SimulationEntityGUID entityGuid, ListOfStruct<Cyrotor.StaticString> categories)
		{
			Start();
			int length = categories.Length;
			// Arrays are resized to match the category count. For example, a first call with 3
			// categories and a second with 2 leaves length 2 after the second call.
			if (StatusCategoriesCount != length)
			{
				Array.Resize(ref workingEffectEvaluations, length);
				Array.Resize(ref EffectEvaluations, length);
				Array.Resize(ref workingCostModifierEvaluations, length);
				Array.Resize(ref LocalizedCostModifierLineCollections, length);
				StatusCategoriesCount = length;
			}
			for (int i = 0; i < length; i++)
			{
				// Slot objects survive between runs and are only cleared. Slots added by growing
				// the array start null and get new objects. For example, growing from 2 to 4
				// clears slots 0 and 1 and creates slots 2 and 3.
				if (workingEffectEvaluations[i] == null)
				{
					workingEffectEvaluations[i] = new StatusEvaluations();
				}
				else
				{
					workingEffectEvaluations[i].LocalizedEffects.Clear();
				}
				if (workingCostModifierEvaluations[i] == null)
				{
					workingCostModifierEvaluations[i] = new WorkingCostModifiersEvaluation();
				}
				else
				{
					workingCostModifierEvaluations[i].Clear();
				}
			}
			StatusCategoryNames = categories;
			if (sandboxEvaluationRequest == null)
			{
				sandboxEvaluationRequest = new RequestStatusInfosEffectsEvaluation();
			}
			// Reassigned on every Start, not only on creation, because Array.Resize can replace
			// the working arrays with new ones.
			sandboxEvaluationRequest.Outputs = workingEffectEvaluations;
			sandboxEvaluationRequest.CostModifierOutputs = workingCostModifierEvaluations;
			sandboxEvaluationRequest.EntityGuid = entityGuid;
			sandboxEvaluationRequest.StatusCategories = categories;
			SendRequestToSandbox(sandboxEvaluationRequest);
		}

		protected override void Reset()
		{
			int effectEvaluationCount = EffectEvaluations?.Length ?? 0;
			for (int i = 0; i < effectEvaluationCount; i++)
			{
				EffectEvaluations[i].Reset();
			}
			int costModifierLineCollectionCount = LocalizedCostModifierLineCollections?.Length ?? 0;
			for (int j = 0; j < costModifierLineCollectionCount; j++)
			{
				// Only the count is zeroed; the collection entries themselves are kept.
				LocalizedCostModifierLineCollections[j].CostModifierCount = 0;
			}
			StatusCategoriesCount = 0;
			base.Reset();
		}

		protected override void Close()
		{
			// Iterates over the full working array length, which Start sets to the category count.
			int effectEvaluationCount = workingEffectEvaluations?.Length ?? 0;
			for (int i = 0; i < effectEvaluationCount; i++)
			{
				workingEffectEvaluations[i].FillOutputEvaluation(ref EffectEvaluations[i]);
			}
			int costModifierEvaluationCount = workingCostModifierEvaluations?.Length ?? 0;
			for (int j = 0; j < costModifierEvaluationCount; j++)
			{
				workingCostModifierEvaluations[j].FillOutput(ref LocalizedCostModifierLineCollections[j]);
			}
			base.Close();
		}
	}
}
