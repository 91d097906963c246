/*
 * Shows a stack of timed notification items drawn from two sources: active toasts from the
 * notifications controller and unread metagame notifications from the player profile service. Each
 * Refresh measures the space that bound items already use. It then binds pooled items while they
 * fit in the window height, and marks each shown entry as read. Each frame SpecificUpdate ticks
 * the items and returns expired ones to their pools. The top anchor follows the bottom of the era
 * star completion banner when that window exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.PlayerProfile;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Layouts;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class ToastBanner : GameWindow, INotificationsListener
  {
    [SerializeField]
    private UITable1D itemsTable;
    [SerializeField]
    private ToastBannerItem_Toast toastItemSample;
    [SerializeField]
    private ToastBannerItem_Metagame metagameItemSample;
    [SerializeField]
    [Min(0.0f)]
    private float fallbackTopAnchorOffset = 230f;
    [SerializeField]
    [Min(0.0f)]
    private float distanceToEraStarCompletionBanner = 10f;
    /// <summary>
    /// Items currently bound and shown; every entry comes from one of the two pools and must be
    /// returned to the matching pool when removed.
    /// </summary>
    private List<IToastBannerItem> currentItems = new List<IToastBannerItem>();
    private List<NotificationDataWrapper> workingActiveToasts = new List<NotificationDataWrapper>();
    private Pool<ToastBannerItem_Toast> toastsPool;
    private Pool<ToastBannerItem_Metagame> metagamesPool;
    private EraStarCompletionBanner eraStarCompletionBanner;
    private IPlayerProfileService playerProfileService;

    public override IEnumerator OnPresentationStarted()
    {
      yield return (object) base.OnPresentationStarted();
      this.playerProfileService = Services.GetService<IPlayerProfileService>();
      if (this.playerProfileService != null)
        this.playerProfileService.NotificationRaised += new System.Action(this.Dirtyfy);
      this.eraStarCompletionBanner = WindowsUtils.GetWindow<EraStarCompletionBanner>();
      if ((UnityEngine.Object) this.eraStarCompletionBanner != (UnityEngine.Object) null)
        ((UIComponent) this.eraStarCompletionBanner).UITransform.PositionOrSizeChange += new System.Action<bool, bool>(this.EraStarCompletionBanner_PositionOrSizeChange);
      this.RefreshHeight();
    }

    public override void OnPresentationShuttingDown()
    {
      // Releases every item regardless of its timer, so all pooled items are back in their pools
      // before the handlers are removed.
      this.ReleaseAllItems(false);
      if ((UnityEngine.Object) this.eraStarCompletionBanner != (UnityEngine.Object) null)
        ((UIComponent) this.eraStarCompletionBanner).UITransform.PositionOrSizeChange -= new System.Action<bool, bool>(this.EraStarCompletionBanner_PositionOrSizeChange);
      if (this.playerProfileService != null)
      {
        this.playerProfileService.NotificationRaised -= new System.Action(this.Dirtyfy);
        this.playerProfileService = (IPlayerProfileService) null;
      }
      base.OnPresentationShuttingDown();
    }

    /// <summary>
    /// The passed collection is not read; Refresh() queries both sources itself.
    /// </summary>
    public void Refresh(ReadOnlyCollection<NotificationDataWrapper> allNotifications) => this.Dirtyfy();

    void INotificationsListener.Clear() => this.Dirtyfy();

    protected override void Load()
    {
      ((UIBehaviour) this.itemsTable).LoadIfNecessary();
      base.Load();
      // Replaces the serialized default with the top anchor offset present at load time, so
      // RefreshHeight falls back to that offset when there is no era star banner.
      this.fallbackTopAnchorOffset = this.UITransform.TopAnchor.Offset;
      // Both pools are given the items table, which was loaded before base.Load, along with their
      // sample item.
      this.toastsPool.Load((UIComponent) this.itemsTable, this.toastItemSample);
      this.metagamesPool.Load((UIComponent) this.itemsTable, this.metagameItemSample);
    }

    protected override void Unload()
    {
      this.metagamesPool.Unload();
      this.toastsPool.Unload();
      base.Unload();
    }

    protected override void SpecificUpdate()
    {
      base.SpecificUpdate();
      int count = this.currentItems.Count;
      for (int index = 0; index < count; ++index)
        this.currentItems[index].Tick();
      // Only items whose timer has run out and whose hide has finished are released here; a
      // non-zero count leads to Dirtyfy.
      if (this.ReleaseAllItems(true) <= 0)
        return;
      this.Dirtyfy();
    }

    protected override void Refresh()
    {
      base.Refresh();
      // Space left for new items is the window height minus what bound items already take; toasts
      // are filled first, so metagame notifications only get the space toasts leave.
      float height = this.ComputeOccupiedHeight();
      float remainingSpace = this.UITransform.Height - height;
      this.RefreshToastNotifications(ref remainingSpace);
      this.RefreshMetagameNotifications(ref remainingSpace);
    }

    private float ComputeOccupiedHeight()
    {
      int count = this.currentItems.Count;
      // One spacing gap between each pair of items: for 3 items of height 50 with spacing 4 this
      // gives 8 + 150 = 158.
      float height = this.itemsTable.Spacing * (float) (count - 1);
      for (int index = 0; index < count; ++index)
        height += this.currentItems[index].PreferredHeight;
      return height;
    }

    private void RefreshToastNotifications(ref float remainingSpace)
    {
      // Returns the number of entries written into the scratch list; only that many are read.
      int toasts = WindowsUtils.NotificationsController.FillActiveToasts(this.workingActiveToasts);
      for (int index = 0; index < toasts; ++index)
      {
        NotificationDataWrapper workingActiveToast = this.workingActiveToasts[index];
        // Only active toast wrappers not already bound to an item are taken, so a toast stays on
        // one item until that item is released.
        if (workingActiveToast != null && workingActiveToast.GetStatus() == NotificationStatus.Active)
        {
          NotificationDataWrapper_Toast toast = workingActiveToast as NotificationDataWrapper_Toast;
          if (toast != null && this.IndexOfItem(toast) < 0)
          {
            ToastBannerItem_Toast itemUi;
            if (!this.TryGetOrCreateItem<ToastBannerItem_Toast>(ref this.toastsPool, ref remainingSpace, out itemUi))
              break;
            itemUi.Bind(toast);
            ((Component) itemUi).transform.SetAsFirstSibling();
            WindowsUtils.NotificationsController.MarkAsRead(toast.Id);
            this.currentItems.Add((IToastBannerItem) itemUi);
          }
        }
      }
      this.workingActiveToasts.Clear();
    }

    private int IndexOfItem(NotificationDataWrapper_Toast toastWrapper)
    {
      int count = this.currentItems.Count;
      for (int index = 0; index < count; ++index)
      {
        IToastBannerItem currentItem = this.currentItems[index];
        if (currentItem != null && currentItem is ToastBannerItem_Toast toastBannerItemToast && toastBannerItemToast.NotificationWrapperId == toastWrapper.Id)
          return index;
      }
      return -1;
    }

    private void RefreshMetagameNotifications(ref float remainingSpace)
    {
      // With no profile service the length is zero and no metagame item is created.
      ListOfStruct<NotificationMetagame> listOfStruct = this.playerProfileService?.NotificationMetagame;
      int length = listOfStruct != null ? listOfStruct.Length : 0;
      for (int index = 0; index < length; ++index)
      {
        ref NotificationMetagame local = ref listOfStruct.Data[index];
        if (!local.IsRead && this.IndexOfItem(ref local) < 0)
        {
          ToastBannerItem_Metagame itemUi;
          if (!this.TryGetOrCreateItem<ToastBannerItem_Metagame>(ref this.metagamesPool, ref remainingSpace, out itemUi))
            break;
          itemUi.Bind(ref local);
          ((Component) itemUi).transform.SetAsFirstSibling();
          // Marked read through the service, so later refreshes skip it through IsRead as well as
          // through IndexOfItem.
          this.playerProfileService.MarkNotificationMetagameAsRead(local.NotificationId);
          this.currentItems.Add((IToastBannerItem) itemUi);
        }
      }
    }

    private int IndexOfItem(ref NotificationMetagame notificationMetagame)
    {
      int count = this.currentItems.Count;
      for (int index = 0; index < count; ++index)
      {
        IToastBannerItem currentItem = this.currentItems[index];
        if (currentItem != null && currentItem is ToastBannerItem_Metagame toastBannerItemMetagame && toastBannerItemMetagame.MetagameNotificationId == notificationMetagame.NotificationId)
          return index;
      }
      return -1;
    }

    private bool TryGetOrCreateItem<TItem>(ref Pool<TItem> pool, ref float remainingSpace, out TItem item) where TItem : UIComponent, IToastBannerItem
    {
      // An item is taken from the pool before its height is known, because PreferredHeight is read
      // from the item itself.
      item = pool.GetOrCreateItem();
      float requiredSpace = item.PreferredHeight;
      // Spacing is added only when some item already precedes this one: with 120 remaining, height
      // 50 and spacing 4, 54 is consumed and 66 is left.
      if (this.currentItems.Count > 0)
        requiredSpace += this.itemsTable.Spacing;
      if (requiredSpace > remainingSpace)
      {
        // A rejected item goes straight back to the pool and the out value is null.
        pool.ReleaseItem(item);
        item = default (TItem);
        return false;
      }
      remainingSpace -= requiredSpace;
      return true;
    }

    private int ReleaseAllItems(bool onlyReleasable)
    {
      int releasedCount = 0;
      // Walks backwards so RemoveAt does not shift entries not yet visited.
      for (int index = this.currentItems.Count - 1; index >= 0; --index)
      {
        IToastBannerItem currentItem = this.currentItems[index];
        if (!onlyReleasable || currentItem.IsReleasable)
        {
          currentItem.Unbind();
          this.currentItems.RemoveAt(index);
          if (currentItem is ToastBannerItem_Toast)
            this.toastsPool.ReleaseItem((ToastBannerItem_Toast) currentItem);
          else if (currentItem is ToastBannerItem_Metagame)
            this.metagamesPool.ReleaseItem((ToastBannerItem_Metagame) currentItem);
          else
            Diagnostics.LogError(string.Format("Leaking item '{0}'?", (object) ((object) currentItem).GetType()));
          ++releasedCount;
        }
      }
      return releasedCount;
    }

    private void EraStarCompletionBanner_PositionOrSizeChange(bool positionChanged, bool sizeChanged) => this.RefreshHeight();

    private void RefreshHeight()
    {
      // Places this window below the era star banner: a banner bottom of 120 with a distance of 10
      // gives an offset of 130; otherwise the offset captured in Load is used.
      float offset = (UnityEngine.Object) this.eraStarCompletionBanner != (UnityEngine.Object) null ? ((UIComponent) this.eraStarCompletionBanner).UITransform.Bottom + this.distanceToEraStarCompletionBanner : this.fallbackTopAnchorOffset;
      this.UITransform.TopAnchor = this.UITransform.TopAnchor.SetOffset(offset);
    }
  }
}
