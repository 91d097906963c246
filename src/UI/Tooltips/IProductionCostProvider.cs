/*
 * Exposes a production cost as a fixed-point amount, tagged with its production cost type.
 */
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation.Costs;

namespace Cyrotor.Mercury.UI.Tooltips
{
	public interface IProductionCostProvider
	{
		ProductionCostType ProductionCostType { get; }

		FixedPoint ProductionCost { get; }
	}
}
