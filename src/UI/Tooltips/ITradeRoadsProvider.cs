/*
 * Exposes trade road indexes as an int array, with a separate count property.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface ITradeRoadsProvider
	{
		int[] TradeRoadIndexes { get; }

		int TradeRoadCount { get; }
	}
}
