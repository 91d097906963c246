// Stand-in for the game's data CulturalProximityDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CulturalProximityDefinition
	{
	}
}
