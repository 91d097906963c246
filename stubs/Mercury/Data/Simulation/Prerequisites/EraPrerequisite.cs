// Stand-in for the game's data EraPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct EraPrerequisite
	{
		public enum Operators
		{
			None = 0,
			Equal = 1,
			MoreOrEqual = 2,
			Exist = 3,
			Greater = 4,
		}

		public Cyrotor.Framework.DatatableElementReference EraReference;
		public int EraIndex;
		public Operators Operator;
	}
}
