// Stand-in for the game's data SettlementImprovementDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SettlementImprovementDefinition : DatatableElement
	{
	}
}
