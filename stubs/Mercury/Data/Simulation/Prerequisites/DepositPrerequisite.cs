// Stand-in for the game's data DepositPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct DepositPrerequisite
	{
	}
}
