// Stand-in for the game's data EntityStatusPrerequisite.
namespace Cyrotor.Mercury.Data.Tutorial
{
	public class EntityStatusPrerequisite
	{
		public enum StatusConstraint
		{
			None = 0,
			AllMustPass = 1,
			AtLeastOneMustPass = 2,
			NoneMustPass = 3,
		}

		public StatusConstraint Constraint;
		public Cyrotor.StaticString[] StatusNames;
	}
}
