/*
 * Tooltip content adding trade road indexes and a count to title-and-description.
 */
namespace Cyrotor.Mercury.UI
{
    public class SettlementTradeRoadTooltipTarget : Cyrotor.Mercury.UI.Tooltips.TitleAndDescription, Cyrotor.Mercury.UI.Tooltips.ITradeRoadsProvider
    {
        public int[] TradeRoadIndexes { get; set; }

        public int TradeRoadCount { get; set; }
    }
}
