/*
 * Exposes a fixed-point instant unit cost, plus whether that cost can be afforded.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IUnitCostProvider
	{
		FixedPoint UnitInstantCost { get; }

		bool CanAffordUnitCost { get; }
	}
}
