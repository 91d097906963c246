/*
 * Exposes the remaining production stock as one read-only fixed-point value.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IRemainingProductionStockProvider
	{
		FixedPoint RemainingProductionStock { get; }
	}
}
