// Stand-in for the game's data NotificationPrerequisite.
namespace Cyrotor.Mercury.Data.Simulation.Prerequisites
{
	public struct NotificationPrerequisite
	{
	}
}
