// Stand-in for the game's data CivicDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class CivicDefinition : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference Category;
		public Cyrotor.Mercury.Data.Simulation.CivicChoice[] Choices;
		public Cyrotor.Mercury.Data.Tutorial.CivicPrerequisite CivicPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DlcPrerequisite;
		public bool IsInternational;
		public bool IsObsolete;
	}
}
