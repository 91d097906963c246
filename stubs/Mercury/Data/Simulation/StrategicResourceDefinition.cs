// Stand-in for the game's data StrategicResourceDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class StrategicResourceDefinition
	{
	}
}
