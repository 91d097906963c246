// Stand-in for the game's data ExtensionDistrictDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class ExtensionDistrictDefinition : DistrictDefinition
	{
		public ExploitationRuleDefinition ExploitationRuleDefinition;
		public Cyrotor.Framework.DatatableElementReference ExploitationRuleReference;
		public Cyrotor.Mercury.Data.Simulation.ResourceType WondrousResourceType;
		public bool AllowShipping;
		public bool ProvidesSecondaryRoad;
		public bool ProvidesRail;
		public bool ExtractResource;
		public bool IsObsolete;
		public bool IsWondrous;
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.PointOfInterestPrerequisite PointOfInterestPrerequisite;
		public Cyrotor.StaticString ReplaceTerrainWith;
		public UnitSpawnType UnitSpawnType;
		public Cyrotor.Mercury.Data.Simulation.TechnologyDefinition Unlocker;
		public string name;
	}
}
