/*
 * Builds a tooltip listing the money an empire gains from forwarded resource accesses. Bind
 * accepts only an IForwardedResourcesProvider whose empire index is a major empire, remembers its
 * mode flags and starts a breakdown request through the effect mapper service with completion and
 * failure callbacks. BindRequestedData filters the evaluation entries by category and mode, writes
 * one localized line per kept entry, and appends a total line when at least one line was written.
 * Unbind clears the builder, the label and the mode so nothing stale carries into the next bind.
 */
using System;
using System.Text;
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using LocalizedStringParameter = Cyrotor.Framework.Localization.LocalizedStringParameter;
using Object = UnityEngine.Object;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;
using UIMapper = Cyrotor.UI.UIMapper;
using Services = Cyrotor.Framework.Services;



namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
public class ForwardedResourcesTooltipBrick : AsyncTooltipBrick<ForwardedResourcesBreakdownAsyncOperation>
{
	public override void Unbind()
	{
		// Setting Length to 0 empties the builder without reallocating it.
		this.stringBuilder.Length = 0;
		// The label is hidden and emptied here, so a target with no qualifying lines leaves it
		// blank.
		this.forwardedResourcesLabel.UITransform.VisibleSelf = false;
		this.forwardedResourcesLabel.Text = string.Empty;
		this.forwardedResourcesMode = ForwardedResourcesMode.None;
		base.Unbind();
	}

	protected override void Load()
	{
		// The label is loaded before base.Load runs.
		this.forwardedResourcesLabel.LoadIfNecessary();
		base.Load();
	}

	protected override bool Bind(string message, object target, object context)
	{
		base.Bind(message, target, context);
		IForwardedResourcesProvider forwardedResourcesProvider = target as IForwardedResourcesProvider;
		if (forwardedResourcesProvider == null)
		{
			return false;
		}
		int empireIndex = forwardedResourcesProvider.EmpireIndex;
		// Valid range is [0, NumberOfMajorEmpires). With 8 major empires, index 8 or -1 is logged
		// and rejected.
		if (empireIndex < 0 || empireIndex >= Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires)
		{
			Diagnostics.LogError(string.Format("Invalid Empire Index: {0} sent to ForwardedResourcesTooltipBrick, this needs to be MajorEmpireIndex.", empireIndex));
			return false;
		}
		// Stored before the request starts because BindRequestedData filters with it when the
		// result arrives.
		this.forwardedResourcesMode = forwardedResourcesProvider.ForwardedResourcesMode;
		IEffectMapperService service = Services.GetService<IEffectMapperService>();
		// The request is chained with completion and exception handlers and handed to the base
		// class for tracking.
		base.TrackAsyncOperation(service.GetForwardedResourcesBreakdown(empireIndex).UponCompletion(new Action<RequestAsyncOperation>(this.OnAsyncOperationCompleted)).UponException(new Action<RequestAsyncOperation, Exception>(this.OnAsyncOperationFailed)));
		return true;
	}

	protected override bool BindRequestedData(ForwardedResourcesBreakdownAsyncOperation request)
	{
		bool hasLines = false;
		this.stringBuilder.Clear();
		ForwardedResourcesEvaluationInfo[] evaluationInfos = request.ForwardedResourcesEvaluation.ForwardedResourcesEvaluationInfos;
		for (int i = 0; i < evaluationInfos.Length; i++)
		{
			ref ForwardedResourcesEvaluationInfo evaluationInfo = ref evaluationInfos[i];
			// An entry is kept only if it has at least one forwarded access, is Strategic only
			// when the Strategic flag is set, is Luxury only when the Luxury flag is set, and is
			// never Money. For example, with only the Luxury flag set, strategic entries are
			// skipped, luxury entries pass, and other non-money categories pass regardless of the
			// mode.
			if (evaluationInfo.NumberOfForwardedAccesses != 0 && (evaluationInfo.ResourceCategory != WorkingForwardedResourcesBreakdown.ResourceCategory.Strategic || (this.forwardedResourcesMode & ForwardedResourcesMode.Strategic) != ForwardedResourcesMode.None) && (evaluationInfo.ResourceCategory != WorkingForwardedResourcesBreakdown.ResourceCategory.Luxury || (this.forwardedResourcesMode & ForwardedResourcesMode.Luxury) != ForwardedResourcesMode.None) && evaluationInfo.ResourceCategory != WorkingForwardedResourcesBreakdown.ResourceCategory.Money)
			{
				string line = this.TranslateForwardedResourcesEvaluationInfo(ref evaluationInfo);
				// Only non-empty text counts as a line and sets hasLines.
				if (!string.IsNullOrEmpty(line))
				{
					hasLines = true;
					this.stringBuilder.AppendInNewLine(line, "\n");
				}
			}
		}
		// The total line is appended only when some line was written. Otherwise the label keeps
		// the empty text set by Unbind.
		if (hasLines)
		{
			string formattedText = FormatUtils.FormatMoneyCost(request.ForwardedResourcesEvaluation.TotalMoneyGained, true, true, true, "");
			string content = TextUtils.Localize("%TooltipForwardedAccessTotalMoneyGainedFormat", formattedText, true);
			this.stringBuilder.AppendInNewLine(content, "\n");
			this.forwardedResourcesLabel.Text = this.stringBuilder.ToString();
		}
		// Returns true even when no line qualified.
		return true;
	}

	private string TranslateForwardedResourcesEvaluationInfo(ref ForwardedResourcesEvaluationInfo forwardedResourcesEvaluationInfo)
	{
		UIMapper uimapper = DataUtils.GetUIMapper(forwardedResourcesEvaluationInfo.ResourceDefinitionName);
		// A missing mapper yields a diagnostic text instead of null, so it still counts as a line.
		if (uimapper == null)
		{
			return string.Format("Missing UIMapper for resource: '{0}'", forwardedResourcesEvaluationInfo.ResourceDefinitionName);
		}
		string resourceName = uimapper.Symbol + " " + TextUtils.Localize(uimapper.Title, false);
		string moneyGained = FormatUtils.FormatMoneyCost(forwardedResourcesEvaluationInfo.MoneyGained, true, true, true, "");
		// The three-slot parameter array comes from TextUtils and is overwritten on each call:
		// slot 0 is the access count, slot 1 is the symbol and name, and slot 2 is the money
		// gained.
		LocalizedStringParameter[] parameters = TextUtils.LocalizationParametersByLength[3];
		parameters[0] = new LocalizedStringParameter
		{
			StringValue = forwardedResourcesEvaluationInfo.NumberOfForwardedAccesses.ToString(),
			FloatValue = (float)forwardedResourcesEvaluationInfo.NumberOfForwardedAccesses,
			Prefix = Cyrotor.Mercury.UI.Helpers.TextUtils.VariableFormattingBeginTag,
			Suffix = Cyrotor.Mercury.UI.Helpers.TextUtils.VariableFormattingEndTag
		};
		parameters[1] = new LocalizedStringParameter
		{
			StringValue = resourceName
		};
		parameters[2] = new LocalizedStringParameter
		{
			StringValue = moneyGained,
			FloatValue = (float)forwardedResourcesEvaluationInfo.MoneyGained,
			Prefix = Cyrotor.Mercury.UI.Helpers.TextUtils.VariableFormattingBeginTag,
			Suffix = Cyrotor.Mercury.UI.Helpers.TextUtils.VariableFormattingEndTag
		};
		return TextUtils.Localize("%TooltipForwardedAccessLineFormat", parameters);
	}

	[UnityEngine.SerializeField]
	private UILabel forwardedResourcesLabel;

	/// <summary>
	/// Flags value tested bitwise in BindRequestedData and reset to None by Unbind.
	/// </summary>
	private ForwardedResourcesMode forwardedResourcesMode;

	private StringBuilder stringBuilder = new StringBuilder();
}
}
