// Stand-in for the game's data SimpleNarratorMapDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class SimpleNarratorMapDefinition : OdinDatatableElement
	{
		public Cyrotor.Wwise.Audio.AudioEventHandleReference AudioEventHandleReference;
	}
}
