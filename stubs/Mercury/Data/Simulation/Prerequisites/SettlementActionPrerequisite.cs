// Stand-in for the game's data SettlementActionPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct SettlementActionPrerequisite
	{
	}
}
