// Stand-in for the game's data StatusDefinition.
namespace Cyrotor.Mercury.Data.Simulation.Costs
{
	public class StatusDefinition
	{
	}
}
