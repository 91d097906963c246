// Stand-in for the game's data StatusCategory.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class StatusCategory : OdinDatatableElement
	{
		public dynamic CityBaseLayerAudioEvent;
		public int CityMutedAudioLayers;
		public bool Hidden;
	}
}
