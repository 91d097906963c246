// Stand-in for the game's data EraDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class EraDefinition
	{
	}
}
