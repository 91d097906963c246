// Stand-in for the game's data EmpireSymbolDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class EmpireSymbolDefinition
	{
	}
}
