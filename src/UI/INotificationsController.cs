/*
 * Contract over wrapped notifications: lookup and validity checks by wrapper id, filling a
 * caller-supplied list with active toasts (which returns an int), and marking a wrapper as read.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cyrotor.Mercury.UI
{
	public interface INotificationsController
	{
		ReadOnlyCollection<NotificationDataWrapper> NotificationDataWrappers { get; }

		NotificationDataWrapper FindNotificationDataWrapper(int wrapperId);

		bool IsNotificationDataWrapperValid(int wrapperId);

		int FillActiveToasts(List<NotificationDataWrapper> activeToasts);

		void MarkAsRead(int wrapperId);
	}
}
