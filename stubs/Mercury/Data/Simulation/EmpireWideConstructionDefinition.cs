// Stand-in for the game's data EmpireWideConstructionDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class EmpireWideConstructionDefinition
	{
	}
}
