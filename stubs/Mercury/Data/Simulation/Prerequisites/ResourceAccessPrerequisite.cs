// Stand-in for the game's data ResourceAccessPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ResourceAccessPrerequisite
	{
	}
}
