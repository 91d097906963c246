// Stand-in for the game's data NarratorCameraSequenceEntryType.
namespace Cyrotor.Mercury.Data.Simulation
{
	public enum NarratorCameraSequenceEntryType
	{
		None = 0,
		Tragedy = 3,
	}
}
