// Stand-in for the game's data ArtificialWonderDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class ArtificialWonderDefinition
	{
	}
}
