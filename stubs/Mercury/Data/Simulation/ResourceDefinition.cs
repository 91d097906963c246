// Stand-in for the game's data ResourceDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class ResourceDefinition
	{
	}
}
