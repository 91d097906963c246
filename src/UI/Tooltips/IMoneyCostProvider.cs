/*
 * Exposes one read-only fixed-point instant money cost for consumers to read.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IMoneyCostProvider
	{
		FixedPoint MoneyInstantCost { get; }
	}
}
