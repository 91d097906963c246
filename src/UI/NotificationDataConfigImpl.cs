/*
 * Per-type notification configuration built from delegates and flags. Title, description, artwork,
 * pictogram, narrator and focus delegates take the typed notification and a NotificationContext.
 * Stacked notifications use separate getters that take an untyped Notification array and an int.
 * Flags mark stackability, toast behaviour and auto-focus. The configuration also names a wrapper
 * type, supplies an intrusive window through a factory delegate, and gives it an integer priority.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public struct NotificationDataConfigImpl<TData> where TData : struct, INotificationData
	{
		public Type NotificationDataWrapperType;

		public Func<Notification<TData>, NotificationContext, string> GetTitle;

		public Func<Notification<TData>, NotificationContext, string> GetContextTitle;

		public Func<Notification<TData>, NotificationContext, string> GetDescription;

		public Func<Notification<TData>, NotificationContext, string> GetLongDescription;

		public Func<Notification<TData>, NotificationContext, UITexture> GetArtwork;

		public Func<Notification<TData>, NotificationContext, UITexture> GetPicto;

		public Func<Notification<TData>, NotificationContext, NarratorData> GetNarratorData;

		/// <summary>
		/// Takes only the notification, with no NotificationContext, unlike the text, artwork and
		/// focus delegates.
		/// </summary>
		public Func<Notification<TData>, bool> ShouldIgnore;

		public bool IsStackable;

		public bool IsToast;

		public Func<Notification[], int, string> GetStackableTitle;

		public Func<Notification[], int, string> GetStackableDescription;

		public Func<Notification[], int, UITexture> GetStackableArtwork;

		public Func<Notification[], int, UITexture> GetStackablePicto;

		public Func<Notification<TData>, NotificationContext, bool> CanFocus;

		public bool CanAutoFocus;

		/// <summary>
		/// Returns a bool, as CanFocus does; both receive the same notification and context.
		/// </summary>
		public Func<Notification<TData>, NotificationContext, bool> Focus;

		public Func<IIntrusiveWindow> GetIntrusiveWindow;

		public int IntrusivePriority;
	}
}
