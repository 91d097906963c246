// Stand-in for the game's data TechnologyDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class TechnologyDefinition : OdinDatatableElement
	{
		[System.Flags]
		public enum VisibilityFlags
		{
			None = 0,
			Default = 1 << 0,
		}

		public Cyrotor.Framework.DatatableElementReference CostRpnReference;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DlcPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.EraDefinition EraDefinition;
		public Cyrotor.Framework.DatatableElementReference EraReference;
		public bool IsExclusiveToEra;
		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] SimulationEventEffects;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.TechnologyPrerequisite TechnologyPrerequisite = new Cyrotor.Mercury.Data.Simulation.Prerequisites.TechnologyPrerequisite();
		public int Tier;
		public Cyrotor.Mercury.Data.Simulation.TechnologyDefinition.VisibilityFlags Visibility;
	}
}
