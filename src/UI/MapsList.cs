/*
 * Keeps a pooled, ordered set of map item views in step with an array of terrain save descriptors.
 * Refresh reuses an item whose descriptor equals an incoming one, or takes a new one from the pool
 * and binds it, then puts it at the next slot both in the list and among the transform siblings.
 * Items left after the last filled slot are unbound and returned to the pool. Load hands the pool
 * its container, the sample item and the subclass LoadItem and UnloadItem hooks, so Refresh relies
 * on Load having run.
 */
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public abstract class MapsList<TMapListItem, TItemClient, TClient> : UIComponent, MapsList_Item<TItemClient>.IClient where TMapListItem : MapsList_Item<TItemClient> where TItemClient : MapsList_Item<TItemClient>.IClient
  {
    [NonSerialized]
    public TClient Client;
    [HeaderAttribute("Populated Content")]
    [SerializeField]
    private UITransform populatedContentGroup;
    [SerializeField]
    private UITransform mapItemsGroup;
    [SerializeField]
    private TMapListItem mapItemSample;
    [Space]
    [HeaderAttribute("Populated Content")]
    [SerializeField]
    private UITransform emptyListContent;
    private Pool<TMapListItem> mapItemsPool;
    private List<TMapListItem> allMapItems = new List<TMapListItem>();

    public List<TMapListItem> AllMapItems 
    { 
      get 
      { 
        return this.allMapItems; 
      } 
    }

    /// <summary>
    /// Items call this from their expand toggle. Every item is set in turn: only the caller
    /// expands, and only when expand is true; all others collapse, animated. For example, if B of
    /// A, B, C asks to expand, A and C collapse and B expands.
    /// </summary>
    public void OnExpandRequested(MapsList_Item<TItemClient> item, bool expand)
    {
      int count = allMapItems.Count;
      for (int i = 0; i < count; i++)
      {
        TMapListItem serverScreenMapsListItem = this.allMapItems[i];
        serverScreenMapsListItem.SetExpand(expand && (UnityEngine.Object) serverScreenMapsListItem == (UnityEngine.Object) item, false);
      }
    }

    /// <summary>
    /// startingIndex is both the next output slot and where the search starts, so items already
    /// placed are never matched twice. Example: list [A,B] with descriptors [b,c]. b matches B at
    /// 1, which gives [B,A,null]. c finds no match, so a new C gives [B,C,A,null]. ReleaseItems(2)
    /// then unbinds A and trims the list to [B,C].
    /// </summary>
    public void Refresh(TerrainSaveDescriptor[] terrainSaveDescriptors, Cyrotor.Framework.Session.Session session = null)
    {
      int startingIndex = 0;
      int length = terrainSaveDescriptors.Length;
      for (int i = 0; i < length; i++)
      {
        var saveDescriptor = terrainSaveDescriptors[i];
        TMapListItem mapListItem = default;

        int index = IndexOfItem(saveDescriptor, startingIndex);
        if (index >= 0)
        {
          mapListItem = allMapItems[index];
          // This leaves a null placeholder instead of removing the entry. The old slot is at or
          // past startingIndex, so after the Insert the placeholder still lies past it.
          // IndexOfItem skips it, and ReleaseItems drops it.
          allMapItems[index] = default;
        }
        else
        {
          mapListItem = this.mapItemsPool.GetOrCreateItem(false);
          mapListItem.Bind(saveDescriptor);
        }

        // Reused and new items alike are collapsed instantly and redrawn from their descriptor.
        mapListItem.SetExpand(false, true);
        mapListItem.Refresh();
        // Keeps the on-screen order equal to the descriptor order.
        mapListItem.transform.SetSiblingIndex(startingIndex);
        allMapItems.Insert(startingIndex++, mapListItem);
      }

      this.ReleaseItems(startingIndex);

      // startingIndex now equals the descriptor count, so an empty array shows the empty-list
      // content instead.
      bool hasMaps = startingIndex > 0;
      this.populatedContentGroup.VisibleSelf = hasMaps;
      this.emptyListContent.VisibleSelf = !hasMaps;
    }

    public void Clear()
    {
      this.ReleaseItems(0);
    }

    protected override void Load()
    {
      this.mapItemsGroup.LoadIfNecessary();
      this.mapItemSample.LoadIfNecessary();
      base.Load();
      this.mapItemsPool.Load((UIComponent) this.mapItemsGroup, this.mapItemSample, new System.Action<TMapListItem>(this.LoadItem), new System.Action<TMapListItem>(this.UnloadItem));
    }

    protected override void Unload()
    {
      this.mapItemsPool.Unload();
      base.Unload();
    }

    /// <summary>
    /// A linear search from startingIndex using descriptor Equals, which returns -1 when nothing
    /// matches. With duplicate descriptors, each one takes a different item, because matched slots
    /// are nulled.
    /// </summary>
    private int IndexOfItem(TerrainSaveDescriptor terrainSaveDescriptor, int startingIndex = 0)
    {
      int count = this.allMapItems.Count;
      for (int index = startingIndex; index < count; ++index)
      {
        TMapListItem mapItem = allMapItems[index];
        if ((UnityEngine.Object) mapItem != (UnityEngine.Object) null && mapItem.TerrainSaveDescriptor.Equals((object) terrainSaveDescriptor))
          return index;
      }
      return -1;
    }

    protected abstract void LoadItem(TMapListItem item);

    protected abstract void UnloadItem(TMapListItem item);

    /// <summary>
    /// Unbinds every non-null item from startingIndex on and returns it to the pool, then cuts that
    /// tail off the list. With 0 the list is emptied, which is what Clear does.
    /// </summary>
    private void ReleaseItems(int startingIndex = 0)
    {
      int count = this.allMapItems.Count;
      for (int index = startingIndex; index < count; ++index)
      {
        TMapListItem mapListItem = this.allMapItems[index];
        if ((UnityEngine.Object) mapListItem != (UnityEngine.Object) null)
        {
          mapListItem.Unbind();
          this.mapItemsPool.ReleaseItem(mapListItem);
        }
      }
      this.allMapItems.RemoveRange(startingIndex, count - startingIndex);
    }

    public interface IClient
    {
      void OnRefreshRequested();
    }
  }
}
