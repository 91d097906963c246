// Stand-in for the game's data TenetDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class TenetDefinition : OdinDatatableElement
	{
		public Cyrotor.Framework.DatatableElementReference[] CostModifierReferences;
		public Cyrotor.Framework.DatatableElementReference[] DescriptorReferences;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DlcPrerequisite;
		public bool IsObsolete;
		public Cyrotor.Framework.DatatableElementReference TierReference;
	}
}
