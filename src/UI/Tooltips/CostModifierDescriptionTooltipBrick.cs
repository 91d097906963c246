/*
 * Shows the localized lines of a single cost modifier definition. The lines are requested
 * asynchronously from the effect mapper service and joined with newlines into one description
 * label, which is cleared on unbind and again before each request.
 */
using System;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class CostModifierDescriptionTooltipBrick : AsyncTooltipBrick<CostModifierAsyncOperation>
	{
		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel description;

		public override void Unbind()
		{
			description.Text = string.Empty;
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			if (!(target is ICostModifierProvider costModifierProvider))
			{
				return false;
			}
			CostModifierDefinition costModifierDefinition = costModifierProvider.CostModifierDefinition;
			if (costModifierDefinition == null)
			{
				return false;
			}
			IEffectMapperService service = Services.GetService<IEffectMapperService>();
			// The text is cleared before the request because BindRequestedData appends to whatever
			// the label already holds.
			description.Text = string.Empty;
			TrackAsyncOperation(service.GetCostModifierAsyncOperation(costModifierDefinition).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
			return true;
		}

		protected override bool BindRequestedData(CostModifierAsyncOperation request)
		{
			for (int i = 0; i < request.LocalizedCostModifierLineCollection.CostModifierCount; i++)
			{
				// A newline is placed only between lines, so the lines "A" and "B" become "A" +
				// Environment.NewLine + "B". An empty collection leaves the label empty but still
				// returns true.
				if (!string.IsNullOrEmpty(description.Text))
				{
					description.Text += Environment.NewLine;
				}
				description.Text += request.LocalizedCostModifierLineCollection.CostModifierLines[i];
			}
			return true;
		}
	}
}
