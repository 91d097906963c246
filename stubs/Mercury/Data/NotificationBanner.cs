// Stand-in for the game's data NotificationBanner.
namespace Cyrotor.Mercury.Data
{
	public class NotificationBanner
	{
	}
}
