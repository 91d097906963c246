// Stand-in for the game's data CameraSequenceNarratorData.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CameraSequenceNarratorData
	{
		public Cyrotor.Mercury.Data.Simulation.NarratorCameraSequenceEntryType EntryType;
		public Cyrotor.StaticString Name;
	}
}
