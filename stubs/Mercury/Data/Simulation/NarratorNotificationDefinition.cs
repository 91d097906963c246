// Stand-in for the game's data NarratorNotificationDefinition.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class NarratorNotificationDefinition
	{
	}
}
