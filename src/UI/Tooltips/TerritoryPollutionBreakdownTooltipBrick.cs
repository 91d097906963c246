/*
 * Shows a territory's pollution status, its total net pollution and a line-by-line breakdown.
 * TryBindRequest accepts targets that provide territory pollution info, keeps the target and sets
 * up the request with that territory's index. When the requested data arrives, BindRequestedData
 * reads the same target's info again and fills the three labels, with the breakdown lines taken
 * from the request. The shared GameUtils.StringBuilder is cleared before and after each use.
 */
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.Graphics.Tooltips;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Translations;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
	public class TerritoryPollutionBreakdownTooltipBrick : RequestAsyncTooltipBrick<RequestPollutionTerritoryBreakdown>
	{
		[SerializeField]
		private UILabel pollutionStatusLabel = null;

		[SerializeField]
		private UILabel totalPollutionLabel = null;

		[SerializeField]
		private UILabel pollutionBreakdownLabel = null;

		/// <summary>
		/// Links TryBindRequest to BindRequestedData; it is reset in Unbind, so a result arriving
		/// after unbinding is rejected.
		/// </summary>
		private ITerritoryPollutionInfoProvider currentTarget;

		public override void Unbind()
		{
			base.Unbind();

			currentTarget = default;
		}

		protected override bool TryBindRequest(string message, object target, object context, RequestPollutionTerritoryBreakdown request)
		{
			ITerritoryPollutionInfoProvider currentTarget = target as ITerritoryPollutionInfoProvider;
			// Stored before the null check, so a target of the wrong type also drops any previous
			// target.
			this.currentTarget = currentTarget;
			if (currentTarget == null)
			{
				return false;
			}

			ref TerritoryPollutionInfo territoryPollutionInfo = ref currentTarget.TerritoryPollutionInfoRef;

			// Cleared first so nothing from an earlier request carries into this one.
			request.Clear();

			// Set the territory index to request
			request.TerritoryIndex = territoryPollutionInfo.TerritoryIndex;

			return true;
		}

		protected override bool BindRequestedData(RequestPollutionTerritoryBreakdown request)
		{
			if (currentTarget == null)
			{
				return false;
			}

			ref TerritoryPollutionInfo territoryPollutionInfo = ref currentTarget.TerritoryPollutionInfoRef;

			BindPollutionStatus(ref territoryPollutionInfo);
			BindTotalPollution(ref territoryPollutionInfo);
			BindPollutionBreakdown(ref territoryPollutionInfo, request);

			return true;
		}

		private void BindPollutionStatus(ref TerritoryPollutionInfo territoryPollutionInfo)
		{
			PollutionSnapshot.Data pollutionData = Snapshots.PollutionSnapshot.PresentationData;

			StaticString pollutionDefinitionName = pollutionData.PollutionDefinitionName;

			UIMapper pollutionStatusUiMapper = GameUtils.Pollution.GetTerritoryPollutionLevelUiMapper(pollutionDefinitionName, territoryPollutionInfo.PollutionLevel);

			// A missing UI mapper for the pollution level leaves the status empty.
			pollutionStatusLabel.Text = pollutionStatusUiMapper?.Title ?? string.Empty;
		}

		private void BindTotalPollution(ref TerritoryPollutionInfo territoryPollutionInfo)
		{
			StringBuilder stringBuilder = GameUtils.StringBuilder;
			stringBuilder.Clear();

			TextUtils.StartLocalize("%GlobalPollutionTotalPollution").Translate(stringBuilder);
			// The net amount goes on its own line under the translated total heading.
			stringBuilder.AppendInNewLine(TextUtils.StartLocalize("%GlobalPollutionPollutionNet", 1).AddParam(FormatUtils.FormatAmount(territoryPollutionInfo.PollutionNet, false), true).Translate(), "\n");

			totalPollutionLabel.Text = stringBuilder.ToString();
			// Cleared after use so the shared builder is left empty for other callers.
			stringBuilder.Clear();
		}

		private void BindPollutionBreakdown(ref TerritoryPollutionInfo territoryPollutionInfo, RequestPollutionTerritoryBreakdown request)
		{
			StringBuilder stringBuilder = GameUtils.StringBuilder;
			stringBuilder.Clear();

			// Fill Breakdown
			PropertyBreakdownOutput breakdownOutput = request.PropertyBreakdownOutput;
			int breakdownCount = breakdownOutput.Lines.Count;

			for (int i = 0; i < breakdownCount; i++)
			{
				stringBuilder.AppendInNewLine(breakdownOutput.Lines[i].Line, "\n");
			}

			pollutionBreakdownLabel.Text = stringBuilder.ToString();
			stringBuilder.Clear();
		}
	}
}
