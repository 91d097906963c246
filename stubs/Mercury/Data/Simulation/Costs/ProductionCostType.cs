// Stand-in for the game's data ProductionCostType.
namespace Cyrotor.Mercury.Data.Simulation.Costs
{
	public enum ProductionCostType
	{
		None = 0,
		Undefined = 1,
		StrategicSimulation = 2,
		Industry = 3,
		IndustryFixed = 4,
		TurnsToCompletion = 5,
		Infinite = 6,
	}
}
