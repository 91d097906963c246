// Stand-in for the game's data PathCuriosityPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public class PathCuriosityPrerequisite
	{
		public int PathIndex;
		public int PathState;
		public int StepIndex;
	}
}
