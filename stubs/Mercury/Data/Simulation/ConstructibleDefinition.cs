// Stand-in for the game's data ConstructibleDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ConstructibleDefinition : Cyrotor.Mercury.Data.DatatableElementWithByteKey
	{
		public bool CanBeCanceled;
		public Cyrotor.Mercury.Data.Simulation.ConstructibleCategory Category;
		public Cyrotor.Mercury.Data.Simulation.ConstructibleType ConstructibleType;
		public Cyrotor.Framework.DatatableElementReference ConstructibleVisualAffinity;
		public object[] DistrictCountPrerequisites;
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

		public Cyrotor.Mercury.Data.Simulation.CostDefinition ProductionCostDefinition;
		public Cyrotor.Mercury.Data.Simulation.CostDefinition PopulationInstantCostDefinition;
		public Cyrotor.Mercury.Data.Simulation.CostDefinition MoneyInstantCostDefinition;
		public Cyrotor.Mercury.Data.Simulation.CostDefinition InfluenceInstantCostDefinition;
		public string SerializableFamily;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.SettlementStatusPrerequisite SettlementStatusPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.ConstructibleUnicity Unicity;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.DownloadableContentPrerequisite DLCPrerequisite;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.ResourceAccessPrerequisite[] ResourceAccessPrerequisites = new Cyrotor.Mercury.Data.Simulation.Prerequisites.ResourceAccessPrerequisite[0];
		public Cyrotor.Framework.DatatableElement Unlocker;
	}
}
