// Stand-in for the game's data EmpirePropertyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct EmpirePropertyPrerequisite
	{
	}
}
