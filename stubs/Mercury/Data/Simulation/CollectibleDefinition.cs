// Stand-in for the game's data CollectibleDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CollectibleDefinition
	{
	}
}
