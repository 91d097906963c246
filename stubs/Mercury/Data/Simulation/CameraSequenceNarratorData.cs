// Stand-in for the game's data CameraSequenceNarratorData.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class CameraSequenceNarratorData
	{
		public int EntryType;
		public Cyrotor.StaticString Name;
	}
}
