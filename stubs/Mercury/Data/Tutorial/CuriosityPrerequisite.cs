// Stand-in for the game's data CuriosityPrerequisite.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class CuriosityPrerequisite
	{
		public enum CuriosityConstraint
		{
			None = 0,
			AllMustPass = 1,
		}

		public CuriosityConstraint Constraint;
		public Cyrotor.StaticString[] CuriosityNames;
	}
}
