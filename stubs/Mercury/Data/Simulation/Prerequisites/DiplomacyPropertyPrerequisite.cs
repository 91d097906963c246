// Stand-in for the game's data DiplomacyPropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct DiplomacyPropertyPrerequisite
	{
	}
}
