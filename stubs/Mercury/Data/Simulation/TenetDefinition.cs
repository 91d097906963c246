// Stand-in for the game's data TenetDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct TenetDefinition
	{
	}
}
