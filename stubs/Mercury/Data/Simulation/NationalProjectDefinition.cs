// Stand-in for the game's data NationalProjectDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NationalProjectDefinition
	{
	}
}
