// Stand-in for the game's data NomadicCuriosityDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NomadicCuriosityDefinition : Cyrotor.Mercury.Data.Simulation.CuriosityDefinition
	{
	}
}
