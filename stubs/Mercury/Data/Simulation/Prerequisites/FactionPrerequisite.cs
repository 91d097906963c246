// Stand-in for the game's data FactionPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public class FactionPrerequisite
	{
		public enum Operators
		{
			None = 0,
			Exclusion = 1,
		}

		public Cyrotor.StaticString[] FactionNames = new Cyrotor.StaticString[0];
		public Operators Operator;
	}
}
