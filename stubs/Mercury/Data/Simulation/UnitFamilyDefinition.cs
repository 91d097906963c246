// Stand-in for the game's data UnitFamilyDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class UnitFamilyDefinition
	{
	}
}
