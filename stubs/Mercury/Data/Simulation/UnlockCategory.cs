// Stand-in for the game's data UnlockCategory.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct UnlockCategory
	{
	}
}
