// Stand-in for the game's data NarrativeEventChoice.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarrativeEventChoice
	{
		public string Description;
		public NarrativeEventEffect[] NarrativeEventEffects = new NarrativeEventEffect[0];
		public string Title;
	}
}
