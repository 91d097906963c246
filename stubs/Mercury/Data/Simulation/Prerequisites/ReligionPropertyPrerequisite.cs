// Stand-in for the game's data ReligionPropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ReligionPropertyPrerequisite
	{
	}
}
