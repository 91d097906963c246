// Stand-in for the game's data NarratorNotificationDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarratorNotificationDefinition : OdinDatatableElement
	{
		public NarratorEntry[] Entries = new NarratorEntry[0];
		public int NarratorEntryType;
	}
}
