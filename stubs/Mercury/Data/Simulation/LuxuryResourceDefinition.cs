// Stand-in for the game's data LuxuryResourceDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class LuxuryResourceDefinition
	{
	}
}
