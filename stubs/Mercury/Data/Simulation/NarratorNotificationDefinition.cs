// Stand-in for the game's data NarratorNotificationDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarratorNotificationDefinition : DatatableElement
	{
		public dynamic Entries;
		public int NarratorEntryType;
	}
}
