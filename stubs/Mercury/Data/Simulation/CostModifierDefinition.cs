// Stand-in for the game's data CostModifierDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CostModifierDefinition
	{
	}
}
