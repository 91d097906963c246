// Stand-in for the game's data NotificationBanner.
namespace Cyrotor.Mercury.Data
{
	public class NotificationBanner
	{
		public void UpdateWindowVisibility(bool arg0, bool arg1)
		{
		}
	}
}
