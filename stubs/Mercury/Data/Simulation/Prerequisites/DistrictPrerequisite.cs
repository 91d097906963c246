// Stand-in for the game's data DistrictPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public class DistrictPrerequisite
	{
		public enum Operators
		{
			None = 0,
		}

		public Operators TagOperator;
		public Cyrotor.StaticString[] Tags;
	}
}
