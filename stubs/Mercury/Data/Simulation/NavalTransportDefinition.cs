// Stand-in for the game's data NavalTransportDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NavalTransportDefinition
	{
	}
}
