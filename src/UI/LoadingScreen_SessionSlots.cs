/*
 * Keeps one loading screen row per session slot. Bind stores the session and marks the panel
 * dirty. The next Refresh builds the rows from the session's slot count if none exist, then
 * refreshes each row. BindItems draws rows from a pooled child group: it reserves one child per
 * slot from a sample item, binds child n to slot n and hides the surplus children. Unbind clears
 * the session, unbinds and hides the rows and drops the array, so a later Refresh rebuilds them.
 */
using System;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI {
  using Cyrotor.Mercury.Session;

  public class LoadingScreen_SessionSlots : UIPanel {
    [SerializeField]
    private UITransform sessionSlotItemsGroup;

    [SerializeField]
    private LoadingScreen_SessionSlotItem sessionSlotItemSample;

    private LoadingScreen_SessionSlotItem[] itemsPerSlotIndex;
    private Session session;

    public bool IsBoundTo(Session session) {
      // Compares by reference, so an equal but different Session instance does not count as bound.
      return object.ReferenceEquals(this.session, session);
    }

    public void Bind(Session session) {
      this.session = session;
      Dirtyfy();
    }

    public void Unbind() {
      this.session = null;

      if(itemsPerSlotIndex == null) {
        return;
      }

      int length = itemsPerSlotIndex.Length;
      for(int n = 0; n < length; n++) {
        itemsPerSlotIndex[n].Unbind();
        itemsPerSlotIndex[n].UITransform.VisibleSelf = false;
      }

      this.itemsPerSlotIndex = null;
    }

    public bool ShouldBeShown(Session session) {
      return session.IsMultiplayerGame && session.GameClient != null && session.Slots.Count > 0;
    }

    protected override void Refresh() {
      base.Refresh();

      if(itemsPerSlotIndex == null) {
        BindItems();
      }

      int length = itemsPerSlotIndex.Length;
      for(int n = 0; n < length; n++) {
        itemsPerSlotIndex[n].Refresh();
      }
    }

    private void BindItems() {
      // Requires a bound session, because the row count comes from its slot list.
      int length = session.Slots.Count;
      sessionSlotItemsGroup.ReserveChildren(length, sessionSlotItemSample.transform, "Item");
      // Resize then Clear leaves exactly Count null entries. With zero slots the array is empty
      // but not null, so Refresh does not rebuild it on every call.
      Array.Resize(ref itemsPerSlotIndex, length);
      Array.Clear(itemsPerSlotIndex, 0, length);

      LoadingScreen_SessionSlotItem[] items = sessionSlotItemsGroup.GetComponentsInChildren<LoadingScreen_SessionSlotItem>();

      int index = 0;
      for(int n = 0; n < length; n++) {
        // Bind new item
        LoadingScreen_SessionSlotItem item = items[index++];
        itemsPerSlotIndex[n] = item;
        item.Bind(session, n);
        item.UITransform.VisibleSelf = true;
      }

      // Hide remaining items from the pool
      int itemCount = items.Length;
      for(; index < itemCount; index++) {
        items[index].UITransform.VisibleSelf = false;
      }
    }
  }
}
