// Stand-in for the game's data NarratorMapEntry.
namespace Cyrotor.Mercury.Data.Simulation
{
	public struct NarratorMapEntry
	{
	}
}
