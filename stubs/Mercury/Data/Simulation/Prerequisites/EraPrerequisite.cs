// Stand-in for the game's data EraPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct EraPrerequisite
	{
	}
}
