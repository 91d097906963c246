// Stand-in for the game's data TechnologyPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public class TechnologyPrerequisite
	{
		public string[] SerializableTechnologyNames = new string[0];

		public Cyrotor.StaticString[] TechnologyNames = new Cyrotor.StaticString[0];
	}
}
