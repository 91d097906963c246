/*
 * Exposes a fixed-point instant population cost, plus whether that cost can be afforded.
 */
using Cyrotor;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IPopulationCostProvider
	{
		FixedPoint PopulationInstantCost { get; }

		bool CanAffordPopulationCost { get; }
	}
}
