// Stand-in for the game's data NotificationPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct NotificationPrerequisite
	{
		public enum NotificationConstraint
		{
			None = 0,
			AllMustPass = 1,
		}

		public NotificationConstraint Constraint;
		public int Type;
	}
}
