using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	/// <summary>
	/// The column of notifications of the in-game screen: one item per notification wrapper that
	/// is not a toast (toasts go to the <see cref="ToastBanner"/>). An item shows one notification
	/// of its wrapper at a time; the player expands it, steps through the notifications, focuses
	/// on their source or acknowledges them.
	/// </summary>
	public class NotificationBanner : GameWindow, INotificationsListener, NotificationBanner_Item.IListener
	{
		[SerializeField]
		private UITable1D itemsTable;

		[SerializeField]
		private NotificationBanner_Item itemSample;

		private List<NotificationBanner_Item> currentItems = new List<NotificationBanner_Item>();

		private List<NotificationDataWrapper> currentWrappers = new List<NotificationDataWrapper>();

		private Pool<NotificationBanner_Item> itemsPool;

		/// <summary>
		/// Keeps the wrappers that are not toasts and rebuilds the items on the next refresh.
		/// </summary>
		public void Refresh(ReadOnlyCollection<NotificationDataWrapper> allNotifications)
		{
			this.currentWrappers.Clear();
			if (allNotifications != null)
			{
				int count = allNotifications.Count;
				for (int i = 0; i < count; i++)
				{
					NotificationDataWrapper wrapper = allNotifications[i];
					if (wrapper != null && !wrapper.IsToast && wrapper.NumberOfNotifications > 0)
					{
						this.currentWrappers.Add(wrapper);
					}
				}
			}
			this.Dirtyfy();
		}

		/// <summary>
		/// Forgets every wrapper; the items are released on the next refresh.
		/// </summary>
		void INotificationsListener.Clear()
		{
			this.currentWrappers.Clear();
			this.Dirtyfy();
		}

		/// <summary>
		/// Expands the item, or collapses it when it is expanded.
		/// </summary>
		public void OnExpandRequested(NotificationBanner_Item item)
		{
			item.SetExpand(!item.IsExpanded, false);
		}

		/// <summary>
		/// Nothing to do once the expansion has played.
		/// </summary>
		public void OnExpandCompleted(NotificationBanner_Item item, bool expanded)
		{
		}

		/// <summary>
		/// Shows the previous notification of the item's wrapper, wrapping around to the last.
		/// </summary>
		public void OnPreviousNotifRequested(NotificationBanner_Item item)
		{
			NotificationDataWrapper wrapper = this.FindWrapper(item);
			if (wrapper == null || wrapper.NumberOfNotifications == 0)
			{
				return;
			}
			int index = (item.CurrentNotificationIndex - 1 + wrapper.NumberOfNotifications) % wrapper.NumberOfNotifications;
			item.Refresh(wrapper, index);
		}

		/// <summary>
		/// Shows the next notification of the item's wrapper, wrapping around to the first.
		/// </summary>
		public void OnNextNotifRequested(NotificationBanner_Item item)
		{
			NotificationDataWrapper wrapper = this.FindWrapper(item);
			if (wrapper == null || wrapper.NumberOfNotifications == 0)
			{
				return;
			}
			int index = (item.CurrentNotificationIndex + 1) % wrapper.NumberOfNotifications;
			item.Refresh(wrapper, index);
		}

		/// <summary>
		/// Focuses on the source of the notification the item shows, when it can be focused.
		/// </summary>
		public void OnFocusRequested(NotificationBanner_Item item)
		{
			NotificationDataWrapper wrapper = this.FindWrapper(item);
			if (wrapper != null && wrapper.CanFocus(NotificationContext.Standard, item.CurrentNotificationIndex))
			{
				wrapper.Focus(NotificationContext.Standard, item.CurrentNotificationIndex);
			}
		}

		/// <summary>
		/// Marks the notifications of the item's wrapper as read.
		/// </summary>
		public void OnAcknowledgementRequested(NotificationBanner_Item item)
		{
			WindowsUtils.NotificationsController.MarkAsRead(item.NotificationWrapperId);
		}

		protected override void Load()
		{
			base.Load();
			this.itemsPool.Load((UIComponent)this.itemsTable, this.itemSample);
		}

		protected override void Unload()
		{
			this.ReleaseAllItems();
			this.itemsPool.Unload();
			base.Unload();
		}

		/// <summary>
		/// Items whose wrapper is gone are released, the others are refreshed, and the new wrappers
		/// get an item.
		/// </summary>
		protected override void Refresh()
		{
			base.Refresh();
			for (int i = this.currentItems.Count - 1; i >= 0; i--)
			{
				NotificationBanner_Item item = this.currentItems[i];
				if (this.FindWrapper(item) == null)
				{
					this.ReleaseItem(i);
				}
			}
			int count = this.currentWrappers.Count;
			for (int i = 0; i < count; i++)
			{
				NotificationDataWrapper wrapper = this.currentWrappers[i];
				NotificationBanner_Item item = this.FindItem(wrapper.Id);
				if (item == null)
				{
					item = this.itemsPool.GetOrCreateItem();
					item.Listener = this;
					item.Bind(wrapper);
					this.currentItems.Add(item);
				}
				int index = Mathf.Clamp(item.CurrentNotificationIndex, 0, wrapper.NumberOfNotifications - 1);
				item.Refresh(wrapper, index);
			}
		}

		private NotificationDataWrapper FindWrapper(NotificationBanner_Item item)
		{
			int count = this.currentWrappers.Count;
			for (int i = 0; i < count; i++)
			{
				if (this.currentWrappers[i].Id == item.NotificationWrapperId)
				{
					return this.currentWrappers[i];
				}
			}
			return null;
		}

		private NotificationBanner_Item FindItem(int wrapperId)
		{
			int count = this.currentItems.Count;
			for (int i = 0; i < count; i++)
			{
				if (this.currentItems[i].NotificationWrapperId == wrapperId)
				{
					return this.currentItems[i];
				}
			}
			return null;
		}

		private void ReleaseItem(int itemIndex)
		{
			NotificationBanner_Item item = this.currentItems[itemIndex];
			this.currentItems.RemoveAt(itemIndex);
			item.Listener = null;
			item.Unbind();
			this.itemsPool.ReleaseItem(item);
		}

		private void ReleaseAllItems()
		{
			for (int i = this.currentItems.Count - 1; i >= 0; i--)
			{
				this.ReleaseItem(i);
			}
		}
	}
}
