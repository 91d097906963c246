// Stand-in for the game's data ConstructibleActionTypes.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum ConstructibleActionTypes
	{
		None = 0,
		Undefined = 1,
		Relocate = 2,
		Relocation = 3,
		RuinClean = 4,
		Terraformation = 5,
	}
}
