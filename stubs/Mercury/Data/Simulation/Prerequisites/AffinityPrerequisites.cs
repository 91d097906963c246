// Stand-in for the game's data AffinityPrerequisites.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct AffinityPrerequisites
	{
	}
}
