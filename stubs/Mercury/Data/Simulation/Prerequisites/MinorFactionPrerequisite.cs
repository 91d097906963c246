// Stand-in for the game's data MinorFactionPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct MinorFactionPrerequisite
	{
	}
}
