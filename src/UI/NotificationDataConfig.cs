using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// Generic structure gathering the information of how to resolve one type of NotificationData.
	/// </summary>
	public struct NotificationDataConfig
	{
		/// <summary>
		/// The type of NotificationData that this configuration applies to.
		/// </summary>
		public Type NotificationDataType;

		/// <summary>
		/// The type of the client-side notification wrapper class, that we can spawn
		/// even if the index is unknown at the moment.
		/// </summary>
		public Type NotificationDataWrapperType;

		/// <summary>
		/// Gets the title that should be displayed on the notification banner panel.
		/// </summary>
		public Func<Notification, NotificationContext, string> GetTitle;

		/// <summary>
		/// Gets the title that should be displayed in the context panel when in the notification history description tab.
		/// </summary>
		public Func<Notification, NotificationContext, string> GetContextTitle;

		/// <summary>
		/// Gets the description that should be displayed on the notification panel below the title.
		/// </summary>
		public Func<Notification, NotificationContext, string> GetDescription;

		/// <summary>
		/// Gets the long description that should be displayed in the context panel when in the notification history description tab.
		/// </summary>
		public Func<Notification, NotificationContext, string> GetLongDescription;

		/// <summary>
		/// Gets the UITexture of the artwork that should be displayed on context panel when in the notification history description tab.
		/// </summary>
		public Func<Notification, NotificationContext, UITexture> GetArtwork;

		/// <summary>
		/// Gets the UITexture of the picto that should be displayed on context panel when in the notification history description tab.
		/// </summary>
		public Func<Notification, NotificationContext, UITexture> GetPicto;

		/// <summary>
		/// Gets the information about which narrator should notify this notification, and which sound cue it should play.
		/// </summary>
		public Func<Notification, NotificationContext, NarratorData> GetNarratorData;

		/// <summary>
		/// Gets a value indicating whether this instance should not generate a notification.
		/// </summary>
		public Func<Notification, bool> ShouldIgnore;

		/// <summary>
		/// Gets a value indicating whether this instance can stack multiple notifications coming from the same data.
		/// </summary>
		public bool IsStackable;

		/// <summary>
		/// Gets a value indicating whether this is a toast notification (one that doesn't persist in the history).
		/// </summary>
		public bool IsToast;

		/// <summary>
		/// Gets the title that should be displayed on the notification banner panel, if the notification is a stackable one.
		/// </summary>
		public Func<Notification[], int, string> GetStackableTitle;

		/// <summary>
		/// Gets the description that should be displayed on the notification banner panel, if the notification is a stackable one.
		/// </summary>
		public Func<Notification[], int, string> GetStackableDescription;

		/// <summary>
		/// Gets the UITexture of the artwork that should be displayed on the notification banner panel, if the notification is a stackable one.
		/// </summary>
		public Func<Notification[], int, UITexture> GetStackableArtwork;

		/// <summary>
		/// Gets the UITexture of the picto that should be displayed on the notification banner panel, if the notification is a stackable one.
		/// </summary>
		public Func<Notification[], int, UITexture> GetStackablePicto;

		/// <summary>
		/// Gets a value determining if the notification can have its context pane focused on source of the notification by calling the <see cref="Focus"/> method.
		/// </summary>
		public Func<Notification, NotificationContext, bool> CanFocus;

		/// <summary>
		/// Gets a value determining if the client should automatically focus on source of the notification by calling the <see cref="Focus"/> method.
		/// </summary>
		public bool CanAutoFocus;

		/// <summary>
		/// When the player uses the <see cref="NotificationsPane.BackButton"/> to return to this notification while reading an inner panel,
		/// the <see cref="NotificationsPane"/> focus on the notification produced and displays the proper panel.
		/// </summary>
		public Func<Notification, NotificationContext, bool> Focus;

		/// <summary>
		/// Gets the function to create an <see cref="IIntrusiveWindow"/> based on the notification's underlying data.
		/// </summary>
		public Func<IIntrusiveWindow> GetIntrusiveWindow;

		/// <summary>
		/// Gets a value indicating the priority inside the intrusive queue.
		/// </summary>
		public int IntrusivePriority;

		/// <summary>
		/// Creates a generic notification data configuration based on a notification-data-specific one.
		/// </summary>
		public static NotificationDataConfig Create<TData>(NotificationDataConfigImpl<TData> configImpl) where TData : struct, INotificationData
		{
			// An IntrusivePriority of 0 is taken as unset and becomes 200, so no configuration can
			// ask for priority 0.
			return new NotificationDataConfig()
			{
				NotificationDataType = typeof(TData),
				NotificationDataWrapperType = configImpl.NotificationDataWrapperType,
				GetTitle = Forge<TData, string>(configImpl.GetTitle),
				GetContextTitle = Forge<TData, string>(configImpl.GetContextTitle),
				GetDescription = Forge<TData, string>(configImpl.GetDescription),
				GetLongDescription = Forge<TData, string>(configImpl.GetLongDescription),
				GetArtwork = Forge<TData, UITexture>(configImpl.GetArtwork),
				GetPicto = Forge<TData, UITexture>(configImpl.GetPicto),
				GetNarratorData = Forge<TData, NarratorData>(configImpl.GetNarratorData),
				ShouldIgnore = Forge<TData, bool>(configImpl.ShouldIgnore),
				IsStackable = configImpl.IsStackable,
				IsToast = configImpl.IsToast,
				GetStackableTitle = configImpl.GetStackableTitle,
				GetStackableDescription = configImpl.GetStackableDescription,
				GetStackableArtwork = configImpl.GetStackableArtwork,
				GetStackablePicto = configImpl.GetStackablePicto,
				CanFocus = Forge<TData, bool>(configImpl.CanFocus),
				CanAutoFocus = configImpl.CanAutoFocus,
				Focus = Forge<TData, bool>(configImpl.Focus),
				GetIntrusiveWindow = configImpl.GetIntrusiveWindow,
				IntrusivePriority = (configImpl.IntrusivePriority != 0) ? configImpl.IntrusivePriority : 200
			};
		}

		/// <summary>
		/// Wraps a handler typed for one notification data kind into the untyped signature stored
		/// in the config; a null handler stays null so callers can tell an unset callback apart.
		/// </summary>
		private static Func<Notification, NotificationContext, TResult> Forge<TData, TResult>(Func<Notification<TData>, NotificationContext, TResult> impl) where TData : struct, INotificationData
		{
			if (impl == null)
				return null;

			return (Notification n, NotificationContext context) =>
			{
				// A direct cast, so calling the wrapper with a notification of a different data
				// type throws InvalidCastException instead of passing null to the handler.
				Notification<TData> nTyped = (Notification<TData>)n;
				return impl(nTyped, context);
			};
		}

		/// <summary>
		/// Same wrapping as above for single-argument callbacks such as ShouldIgnore.
		/// </summary>
		private static Func<Notification, TResult> Forge<TData, TResult>(Func<Notification<TData>, TResult> impl) where TData : struct, INotificationData
		{
			if (impl == null)
				return null;

			return (Notification n) =>
			{
				Notification<TData> nTyped = (Notification<TData>)n;
				return impl(nTyped);
			};
		}
	}
}
