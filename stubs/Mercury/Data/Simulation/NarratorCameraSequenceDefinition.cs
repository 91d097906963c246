// Stand-in for the game's data NarratorCameraSequenceDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarratorCameraSequenceDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public NarratorEntry[] Entries = new NarratorEntry[0];
		public Cyrotor.Mercury.Data.Simulation.NarratorCameraSequenceEntryType NarratorCameraSequenceEntryType;
	}
}
