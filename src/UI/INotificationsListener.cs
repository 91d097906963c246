/*
 * Listener refreshed with every notification wrapper as a read-only list, or cleared.
 */
using System.Collections.ObjectModel;

namespace Cyrotor.Mercury.UI
{
	public interface INotificationsListener
	{
		void Refresh(ReadOnlyCollection<NotificationDataWrapper> allNotifications);

		void Clear();
	}
}
