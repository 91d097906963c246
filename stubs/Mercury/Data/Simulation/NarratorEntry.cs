// Stand-in for the game's data NarratorEntry.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarratorEntry
	{
		public string Name;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference AudioEventHandleReference;
	}
}
