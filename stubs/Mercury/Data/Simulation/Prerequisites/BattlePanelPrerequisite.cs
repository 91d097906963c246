// Stand-in for the game's data BattlePanelPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct BattlePanelPrerequisite
	{
	}
}
