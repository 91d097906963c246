// Stand-in for the game's data UnitDefinition.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.Data.Simulation
{
	public class UnitDefinition : ConstructibleDefinition
	{
		public Cyrotor.Framework.DatatableElementReference[] AllDescriptors;
		public float BaseMovementSpeed;
		public Cyrotor.StaticString Family;
		public bool IsObsolete;
		public int Level;
		public float[] MovementSpeedMultiplierPerType;
		public Cyrotor.Mercury.Data.World.PresentationUnitDefinition PresentationUnitDefinition;
		public string SerializableFamily;
		public UnitSpawnType SpawnType;
		public bool[] TagAsAbilities;
		public Cyrotor.Framework.DatatableElementReference UnitClass;
		public Cyrotor.StaticString UnitClassName;
		public Cyrotor.Framework.DatatableElementReference UnitSpecialty;
		public Cyrotor.Mercury.Data.Simulation.TechnologyDefinition Unlocker;
		public string name;

		public float GetMovementSpeed(Cyrotor.Mercury.Data.World.UnitMovementType arg0)
		{
			return UnitDefinitionExtension.GetMovementSpeed(this, arg0);
		}

		public static void GetUnitDefinitionsWithClass(Cyrotor.StaticString arg0, ref System.Collections.Generic.List<Cyrotor.Mercury.Data.Simulation.UnitDefinition> arg1)
		{
		}
	}
}
