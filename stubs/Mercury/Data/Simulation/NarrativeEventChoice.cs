// Stand-in for the game's data NarrativeEventChoice.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarrativeEventChoice
	{
		public string Description;
		public dynamic NarrativeEventEffects;
		public string Title;
	}
}
