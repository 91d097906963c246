// Stand-in for the game's data LevelDependentPrerequisites.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public struct LevelDependentPrerequisites
	{
		public enum Operator
		{
			None = 0,
			Or = 1,
			And = 2,
		}

		public Operator ConditionalOperator;
		public Cyrotor.Framework.DatatableElementReference[] ElementPrerequisites;
	}
}
