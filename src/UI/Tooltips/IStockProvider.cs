/*
 * Exposes a stock value that is already formatted as a string, read-only.
 */
namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IStockProvider
	{
		string FormattedStock { get; }
	}
}
