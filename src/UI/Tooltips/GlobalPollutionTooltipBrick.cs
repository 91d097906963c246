/*
 * Fills the global atmospheric pollution tooltip from the pollution snapshot. It shows the current
 * level with its symbol, the total stock, an atmospheric status row, per-empire stock and net
 * breakdowns, and the total net. The target must provide a PollutionDefinition, and a UI mapper
 * must exist for that definition's current level, otherwise the tooltip is not shown. The two
 * string builders are reused across binds and cleared before being filled.
 */
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.UI;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;



namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
public class GlobalPollutionTooltipBrick : TooltipBrick
{
	protected override bool Bind(string message, object target, object context)
	{
		// Gated on the base bind; its failure rejects the tooltip.
		if (!base.Bind(message, target, context))
		{
			return false;
		}
		PollutionSnapshot.Data presentationData = Snapshots.PollutionSnapshot.PresentationData;
		IPollutionDefinitionProvider pollutionDefinitionProvider = target as IPollutionDefinitionProvider;
		if (pollutionDefinitionProvider == null)
		{
			Diagnostics.LogWarning("Tooltip target is not a PollutionDefinition provider");
			return false;
		}
		PollutionDefinition pollutionDefinition = pollutionDefinitionProvider.PollutionDefinition;
		if (pollutionDefinition == null)
		{
			Diagnostics.LogWarning("Missing pollution definition in provider.");
			return false;
		}
		// Looked up by definition name and current level; a null result aborts the whole tooltip.
		UIMapper atmospherePollutionLevelUiMapper = GameUtils.Pollution.GetAtmospherePollutionLevelUiMapper(pollutionDefinition.Name, presentationData.AtmospherePollutionLevel);
		if (atmospherePollutionLevelUiMapper == null)
		{
			return false;
		}
		string totalStockText = FormatUtils.FormatAmount(presentationData.AtmospherePollutionStock, false, Rounding.ToZero, false, 0, false);
		string totalNetText = FormatUtils.FormatAmount(presentationData.AtmospherePollutionNet, false, Rounding.ToZero, false, 0, false);
		string.IsNullOrEmpty(TextUtils.Localize(atmospherePollutionLevelUiMapper.Title, false));
		// The level is displayed one-based, so a stored level of 0 shows as 1.
		this.levelLabel.Text = TextUtils.StartLocalize("%GlobalPollutionTooltipLevelLabel").AddParam(atmospherePollutionLevelUiMapper.Symbol, false).AddParam((presentationData.AtmospherePollutionLevel + 1).ToString(), false).Translate(null);
		this.pollutionStockLabel.Text = TextUtils.StartLocalize("%GlobalPollutionTooltipDescription").AddParam(totalStockText, true).Translate(null);
		// A negative level hides the status row. Otherwise the level indexes the definition's
		// AtmospherePollution array.
		if (presentationData.AtmospherePollutionLevel >= 0)
		{
			StaticString elementName = pollutionDefinition.AtmospherePollution[presentationData.AtmospherePollutionLevel].Status.ElementName;
			UIMapper statusUiMapper = DataUtils.GetUIMapper(elementName);
			// The status row is shown only when a mapper exists for the status element.
			this.atmospherStatusTransform.VisibleSelf = (statusUiMapper != null);
			if (statusUiMapper != null)
			{
				this.statusLabel.Text = TextUtils.Localize(statusUiMapper.Title, false);
			}
		}
		else
		{
			this.atmospherStatusTransform.VisibleSelf = false;
		}
		// Both builders are cleared because they are fields reused on every bind.
		this.pollutionStockStringBuilder.Clear();
		this.pollutionNetStringBuilder.Clear();
		for (int i = 0; i < presentationData.PollutionParticipants.Length; i++)
		{
			ref PollutionSnapshot.PollutionParticipant pollutionParticipant = ref presentationData.PollutionParticipants[i];
			// Stock and net are filtered independently, so an empire with zero stock but a
			// non-zero net appears only in the net list.
			if (pollutionParticipant.PollutionStock != FixedPoint.Zero)
			{
				// The top polluter is matched by EmpireIndex and gets a separate localization key.
				string translationKey = (presentationData.TopPolluterIndex == pollutionParticipant.EmpireIndex) ? "%GlobalPollutionBreakdownLineTopPolluter" : "%GlobalPollutionBreakdownLine";
				string empireName = GameUtils.GetEmpireName(pollutionParticipant.EmpireIndex, EmpireColor.Secondary, false, false);
				string stockText = FormatUtils.FormatAmount(pollutionParticipant.PollutionStock, false, Rounding.ToZero, false, 0, false);
				this.pollutionStockStringBuilder.AppendInNewLine(TextUtils.StartLocalize(translationKey).AddParam(stockText, true).AddParam(empireName, false).Translate(null), "\n");
			}
			if (pollutionParticipant.PollutionNet != FixedPoint.Zero)
			{
				string netTranslationKey = (presentationData.TopPolluterIndex == pollutionParticipant.EmpireIndex) ? "%GlobalPollutionNetBreakdownLineTopPolluter" : "%GlobalPollutionNetBreakdownLine";
				string empireName = GameUtils.GetEmpireName(pollutionParticipant.EmpireIndex, EmpireColor.Secondary, false, false);
				string netText = FormatUtils.FormatAmount(pollutionParticipant.PollutionNet, false, Rounding.ToZero, false, 0, false);
				this.pollutionNetStringBuilder.AppendInNewLine(TextUtils.StartLocalize(netTranslationKey).AddParam(netText, true).AddParam(empireName, false).Translate(null), "\n");
			}
		}
		// If no participant qualified, these labels get empty text.
		this.polluterBreakdownLabel.Text = this.pollutionStockStringBuilder.ToString();
		this.pollutionBreakdownLabel.Text = this.pollutionNetStringBuilder.ToString();
		this.pollutionNetLabel.Text = TextUtils.StartLocalize("%GlobalPollutionPollutionNet").AddParam(totalNetText, true).Translate(null);
		return true;
	}

	[UnityEngine.SerializeField]
	private UILabel levelLabel;

	[UnityEngine.SerializeField]
	private UILabel pollutionStockLabel;

	[UnityEngine.SerializeField]
	private UITransform atmospherStatusTransform;

	[UnityEngine.SerializeField]
	private UILabel statusLabel;

	[UnityEngine.SerializeField]
	private UILabel pollutionNetLabel;

	[UnityEngine.SerializeField]
	private UILabel polluterBreakdownLabel;

	[UnityEngine.SerializeField]
	private UILabel pollutionBreakdownLabel;

	private StringBuilder pollutionStockStringBuilder = new StringBuilder();

	private StringBuilder pollutionNetStringBuilder = new StringBuilder();
}
}
