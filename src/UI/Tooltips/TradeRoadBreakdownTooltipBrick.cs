/*
 * Lists the trade roads of a provider target. TryBindRequest copies the provider's trade road
 * indexes and count into the request. When the results arrive, BindRequestedData shows a
 * no-trade-road text for a zero total. Otherwise it writes an optional count header, then one line
 * per empire pair involving the local empire, then a separate block for pairs between other
 * empires. The first part uses the shared GameUtils.StringBuilder and the block uses a static
 * builder, and both are cleared after the label is set.
 */
using System.Text;
using Cyrotor.Extensions;
using Cyrotor.Graphics.Tooltips;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Translations;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
	using static Cyrotor.Mercury.UI.Utils;
	public class TradeRoadBreakdownTooltipBrick : RequestAsyncTooltipBrick<RequestTradeRoadCount>
	{
		/// <summary>
		/// Static, so it is shared by all instances; it collects lines between other empires so
		/// they appear after every local-empire line, whatever the pair order.
		/// </summary>
		private static StringBuilder secondPartStringBuilder = new StringBuilder();
		[SerializeField]
		protected UILabel tradeRoadsBreakdownLabel;

		protected override bool TryBindRequest(string message, object target, object context, RequestTradeRoadCount request)
		{
			ITradeRoadsProvider tradeRouteProvider = target as ITradeRoadsProvider;
			if (tradeRouteProvider == null)
			{
				return false;
			}

			request.TradeRoadsIndexes = tradeRouteProvider.TradeRoadIndexes;
			request.TradeRoadsCount = tradeRouteProvider.TradeRoadCount;

			return true;
		}

		protected override bool BindRequestedData(RequestTradeRoadCount request)
		{
			int tradeRouteCount = request.TotalActiveTradeRoadsCount;
			// A zero total still counts as success, so the brick shows the no-trade-road text.
			if (tradeRouteCount == 0)
			{
				tradeRoadsBreakdownLabel.Text = "%TooltipTradeNoTradeRoad";
				return true;
			}

			StringBuilder stringBuilder = GameUtils.StringBuilder;
			stringBuilder.Clear();

			int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
			// The count header appears only for two or more trade roads; the string after the key
			// is the fallback text for translation.
			if (tradeRouteCount > 1)
			{
				TextUtils.StartLocalize("%TooltipTradeNumberOfTradeRoads", 1).AddParam(FormatUtils.FormatAmount(tradeRouteCount)).Translate(stringBuilder, $"{tradeRouteCount} Trade Roads");
				stringBuilder.AppendLine();
			}

			StringBuilder secondPartStringBuilder = TradeRoadBreakdownTooltipBrick.secondPartStringBuilder;
			secondPartStringBuilder.Clear();

			// Pairs with no trade roads add no line.
			for (int i = 0; i < request.Pairs.Length; i++)
			{
				ref RequestTradeRoadCount.TradeCountPerEmpirePair pair = ref request.Pairs.Data[i];

				if (pair.TradeRoadCount > 0)
				{
					ComputeTradeRoadInformation(ref pair, localEmpireIndex, stringBuilder, secondPartStringBuilder);
				}
			}

			if (secondPartStringBuilder.Length > 0)
			{
				stringBuilder.AppendInNewLine(secondPartStringBuilder.ToString(), "\n");
			}

			tradeRoadsBreakdownLabel.Text = stringBuilder.ToString();

			stringBuilder.Clear();
			secondPartStringBuilder.Clear();

			return true;
		}

		/// <summary>
		/// Sorts one pair into a line. When the local empire is DestinationEmpireIndex, the line
		/// says roads were purchased from the empire at OriginEmpireIndex. When it is
		/// OriginEmpireIndex, they were sold to the empire at DestinationEmpireIndex. Pairs that
		/// involve neither go to the second builder. For example, with local empire 0, destination
		/// 0, origin 2 and a count of 3, the line is "3 ... purchased from" empire 2. If both
		/// indexes equal the local one, the first case wins.
		/// </summary>
		private void ComputeTradeRoadInformation(ref RequestTradeRoadCount.TradeCountPerEmpirePair tradeCountPerEmpirePair, int localEmpireIndex, StringBuilder firstPartStringBuilder, StringBuilder secondPartStringBuilder)
		{
			int originalEmpireIndex = tradeCountPerEmpirePair.DestinationEmpireIndex;
			int receivingEmpireIndex = tradeCountPerEmpirePair.OriginEmpireIndex;

			if (originalEmpireIndex == localEmpireIndex)
			{
				string receivingEmpireName = GameUtils.GetEmpireName(receivingEmpireIndex, EmpireColor.Dark, false);

				firstPartStringBuilder.AppendInNewLine(TextUtils.StartLocalize("%TooltipTradeTradeRoadPurchasedFromOtherEmpire", 2)
					.AddParam(FormatUtils.FormatAmount(tradeCountPerEmpirePair.TradeRoadCount))
					.AddParam(receivingEmpireName)
					.Translate($"{tradeCountPerEmpirePair.TradeRoadCount} Trade Routes purchased from {receivingEmpireName}.")
					, "\n");
			} else if (receivingEmpireIndex == localEmpireIndex)
			{
				string originalEmpireName = GameUtils.GetEmpireName(originalEmpireIndex, EmpireColor.Dark, false);

				firstPartStringBuilder.AppendInNewLine(TextUtils.StartLocalize("%TooltipTradeTradeRoadSoldToOtherEmpire", 2)
					.AddParam(FormatUtils.FormatAmount(tradeCountPerEmpirePair.TradeRoadCount))
					.AddParam(originalEmpireName)
					.Translate($"{tradeCountPerEmpirePair.TradeRoadCount} Trade Routes sold to {originalEmpireName}.")
					, "\n");
			} else
			{
				string originalEmpireName = GameUtils.GetEmpireName(originalEmpireIndex, EmpireColor.Dark, false);
				string receivingEmpireName = GameUtils.GetEmpireName(receivingEmpireIndex, EmpireColor.Dark, false);

				secondPartStringBuilder.AppendInNewLine(TextUtils.StartLocalize("%TooltipTradeTradeRoadBuyerEmpirePurchasedFromSellerEmpire", 3)
					.AddParam(FormatUtils.FormatAmount(tradeCountPerEmpirePair.TradeRoadCount))
					.AddParam(originalEmpireName)
					.AddParam(receivingEmpireName)
					.Translate($"{tradeCountPerEmpirePair.TradeRoadCount} Trade Routes purchased from {originalEmpireName} to {receivingEmpireName}.")
					, "\n");
			}
		}
	}
}
