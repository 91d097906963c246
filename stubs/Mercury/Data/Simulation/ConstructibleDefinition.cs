// Stand-in for the game's data ConstructibleDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ConstructibleDefinition : Cyrotor.Mercury.Data.OdinDatatableElement
	{
		public bool CanBeCanceled;
		public Cyrotor.Mercury.Data.Simulation.ConstructibleCategory Category;
		public Cyrotor.Mercury.Data.Simulation.ConstructibleType ConstructibleType;
		public Cyrotor.Framework.DatatableElementReference ConstructibleVisualAffinity;
		public dynamic DistrictCountPrerequisites;
		public Cyrotor.Mercury.Data.Simulation.EraDefinition EraOfUnlock;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.EraPrerequisite EraPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.FactionPrerequisite FactionPrerequisite;
		public Cyrotor.StaticString Family;
		public bool IsObsolete;
		public bool IsPositionable;
		public Cyrotor.StaticString ParticipationDefinitionName;
		public int Level;
		public Cyrotor.Framework.DatatableElementReference SettlementStabilityPrerequisite;
		public string name;

		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] SimulationEventEffects;
		public dynamic Unlocker;
	}
}
