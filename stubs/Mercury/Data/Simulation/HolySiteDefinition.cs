// Stand-in for the game's data HolySiteDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class HolySiteDefinition : ConstructibleDefinition
	{
	}
}
