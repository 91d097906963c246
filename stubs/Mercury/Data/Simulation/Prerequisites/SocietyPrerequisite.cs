// Stand-in for the game's data SocietyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct SocietyPrerequisite
	{
	}
}
