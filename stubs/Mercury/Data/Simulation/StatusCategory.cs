// Stand-in for the game's data StatusCategory.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class StatusCategory : OdinDatatableElement
	{
		public Cyrotor.Wwise.Audio.AudioEventHandleReference CityBaseLayerAudioEvent;
		public StatusAudioLayers CityMutedAudioLayers;
		public bool Hidden;
	}
}
