// Stand-in for the game's data NarratorCivicDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarratorCivicDefinition : OdinDatatableElement
	{
		public Cyrotor.Wwise.Audio.AudioEventHandleReference[] Choices;
		public string CivicName;
	}
}
