// Stand-in for the game's data ArmyCompositionPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct ArmyCompositionPrerequisite
	{
		public Cyrotor.Mercury.Data.Simulation.Prerequisites.PropertyOperator Operator;
		public Cyrotor.Framework.DatatableElementReference UnitDefinition;
		public Cyrotor.FixedPoint Value;
	}
}
