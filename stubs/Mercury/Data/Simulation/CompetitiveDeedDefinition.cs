// Stand-in for the game's data CompetitiveDeedDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CompetitiveDeedDefinition : OdinDatatableElement
	{
		public bool IsObsolete;

		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DlcPrerequisite;
		public FameRewardReference FameRewardReference;
	}
}
