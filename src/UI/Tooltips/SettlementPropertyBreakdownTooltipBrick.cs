/*
 * Fills a settlement-property tooltip in two stages. Bind needs a valid settlement GUID from the
 * context and a property provider as the target. It shows the property's value and, when a
 * public-order effect is named, its title, description and range. Then it requests a breakdown
 * from the effect-mapper service. BindRequestedData splits the returned lines into a gain list and
 * a loss list. The public-order database is fetched in PostLoad and released in PreUnload, and
 * Bind reads it in between.
 */
using System.Text;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public class SettlementPropertyBreakdownTooltipBrick : AsyncTooltipBrick<PropertyBreakdownAsyncOperation>
	{
		[SerializeField]
		private UILabel valueLabel;

		[SerializeField]
		private UITransform stateGroup;

		[SerializeField]
		private UILabel stateTitle;

		[SerializeField]
		private UILabel stateDescription;

		[SerializeField]
		private UILabel propertyBreakdownGainLines;

		[SerializeField]
		private UILabel propertyBreakdownLossLines;

		private static readonly System.Type TypeOfPublicOrderEffectDefinition = typeof(PublicOrderEffectDefinition);

		/// <summary>
		/// One builder per instance, reused by both Bind and BindRequestedData and cleared before
		/// each use.
		/// </summary>
		private StringBuilder stringBuilder = new StringBuilder();

		private IDatabase<PublicOrderEffectDefinition> allPublicOrderEffectDefinitions;

		public override void PostLoad()
		{
			base.PostLoad();
			allPublicOrderEffectDefinitions = Databases.GetDatabase<PublicOrderEffectDefinition>(false);
		}

		public override void PreUnload()
		{
			allPublicOrderEffectDefinitions = null;
			base.PreUnload();
		}

		public override void Unbind()
		{
			propertyBreakdownGainLines.Text = string.Empty;
			propertyBreakdownLossLines.Text = string.Empty;
			base.Unbind();
		}

		protected override bool Bind(string message, object target, object context)
		{
			base.Bind(message, target, context);
			// A missing or invalid settlement GUID stops the bind before the target is inspected.
			if (!(context is ISettlementGUIDProvider settlementGUIDProvider) || !settlementGUIDProvider.SettlementGUID.IsValid)
			{
				return false;
			}
			SimulationEntityGUID settlementGUID = settlementGUIDProvider.SettlementGUID;
			if (!(target is ISettlementPropertyProvider settlementPropertyProvider))
			{
				return false;
			}
			string propertyName = settlementPropertyProvider.PropertyName;
			bool hasValue = !string.IsNullOrEmpty(settlementPropertyProvider.Value);
			// The value label is hidden when the value is empty, and its old text is then left in
			// place.
			valueLabel.UITransform.VisibleSelf = hasValue;
			if (hasValue)
			{
				valueLabel.Text = settlementPropertyProvider.Value;
			}
			bool visibleSelf = false;
			// The state group is shown only when a public-order effect name is set. Otherwise
			// visibleSelf stays false.
			if (!StaticString.IsNullOrEmpty(settlementPropertyProvider.PublicOrderEffectDefinitionName))
			{
				UIMapper uIMapper = Utils.DataUtils.GetUIMapper(settlementPropertyProvider.PublicOrderEffectDefinitionName);
				// A missing mapper still yields a title: error text built from the effect name.
				stateTitle.Text = uIMapper?.Title ?? Utils.TextUtils.ErrorText(settlementPropertyProvider.PublicOrderEffectDefinitionName.ToString());
				stringBuilder.Clear();
				stringBuilder.Append((uIMapper != null) ? Utils.TextUtils.Localize(uIMapper.Description, false) : Utils.TextUtils.ErrorText("Missing UIMapper"));
				stringBuilder.AppendLine();
				// The effect's range text is appended after the description's line break, in the
				// same builder.
				Utils.GameUtils.Settlement.LocalizePublicOrderRange(allPublicOrderEffectDefinitions.GetValue(settlementPropertyProvider.PublicOrderEffectDefinitionName), stringBuilder);
				stateDescription.Text = stringBuilder.ToString();
				visibleSelf = true;
			}
			stateGroup.UITransform.VisibleSelf = visibleSelf;
			IEffectMapperService service = Services.GetService<IEffectMapperService>();
			// Bind returns true as soon as the request is tracked. The gain and loss lines arrive
			// in BindRequestedData.
			TrackAsyncOperation(service.GetPropertyBreakdownEvaluation(settlementGUID, propertyName, settlementPropertyProvider.SubPropertyName).UponCompletion(OnAsyncOperationCompleted).UponException(OnAsyncOperationFailed));
			return true;
		}

		protected override bool BindRequestedData(PropertyBreakdownAsyncOperation asyncOperation)
		{
			PropertyBreakdownOutput propertyBreakdownOutput = asyncOperation.PropertyBreakdownOutput;
			int lineIndex = 0;
			int count = asyncOperation.PropertyBreakdownOutput.Lines.Count;
			stringBuilder.Clear();
			// Lines are expected in order: gains (Gain of zero or more) first, then losses. This
			// loop stops at the first negative gain, and lineIndex carries over to the loss loop.
			while (lineIndex < count && propertyBreakdownOutput.Lines[lineIndex].Gain >= 0)
			{
				stringBuilder.AppendInNewLine(propertyBreakdownOutput.Lines[lineIndex].Line);
				lineIndex++;
			}
			propertyBreakdownGainLines.Text = stringBuilder.ToString();
			// Each group is hidden when it gets no lines.
			propertyBreakdownGainLines.UITransform.VisibleSelf = stringBuilder.Length > 0;
			stringBuilder.Clear();
			while (lineIndex < count)
			{
				// Every remaining line goes into the loss group. A non-negative gain here is only
				// logged. For example, gains 3, 0, -1, 2 give gains "3, 0", losses "-1, 2", and
				// one warning for 2.
				if (propertyBreakdownOutput.Lines[lineIndex].Gain >= 0)
				{
					Diagnostics.LogWarning("SettlementPropertyBreakdown's result appears to be badly sorted. Expected negative value for: " + propertyBreakdownOutput.Lines[lineIndex].Line);
				}
				stringBuilder.AppendInNewLine(propertyBreakdownOutput.Lines[lineIndex].Line);
				lineIndex++;
			}
			propertyBreakdownLossLines.Text = stringBuilder.ToString();
			propertyBreakdownLossLines.UITransform.VisibleSelf = stringBuilder.Length > 0;
			return true;
		}
	}
}
