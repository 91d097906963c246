// Stand-in for the game's data UnitActionType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum UnitActionType
	{
		None = 0,
		Strafe = 1,
	}
}
