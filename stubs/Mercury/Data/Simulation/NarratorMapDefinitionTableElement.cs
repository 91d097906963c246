// Stand-in for the game's data NarratorMapDefinitionTableElement.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarratorMapDefinitionTableElement
	{
		public string Key;
		public Cyrotor.Wwise.Audio.AudioEventHandleReference AudioEventHandleReference;
	}
}
