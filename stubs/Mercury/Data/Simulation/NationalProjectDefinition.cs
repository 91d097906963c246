// Stand-in for the game's data NationalProjectDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class NationalProjectDefinition : EmpireWideConstructionDefinition
	{
		public Cyrotor.Framework.DatatableElementReference AdditionalCostRpnReference;
		public Cyrotor.Mercury.Data.Simulation.SimulationEventEffect[] Effects;
		public Cyrotor.Framework.DatatableElementReference ExclusionRadiusRpnReference;
		public Cyrotor.StaticString Family;
		public bool Hidden;
		public bool IsObsolete;
		public int NationalProjectLevel;
		public Cyrotor.Framework.DatatableElementReference NextProject;
		public string SerializableFamily;
	}
}
