/*
 * Specializes the generic maps list for a community screen. Each pooled item gets this list as its
 * client while loaded, and every delete, download or edit request an item raises is passed
 * unchanged to the list's own client, if one is set.
 */
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class CommunityScreen_MapsList : MapsList<CommunityScreen_MapsList_Item, CommunityScreen_MapsList_Item.IClient, CommunityScreen_MapsList.IClient>, CommunityScreen_MapsList_Item.IClient, MapsList_Item<CommunityScreen_MapsList_Item.IClient>.IClient
  {
    public void OnDeleteRequested(CommunityScreen_MapsList_Item item)
    {
      this.Client?.OnDeleteRequested(item);
    }

    public void OnDownloadRequested(CommunityScreen_MapsList_Item item)
    {
      this.Client?.OnDownloadRequested(item);
    }

    public void OnEditRequested(CommunityScreen_MapsList_Item item)
    {
      this.Client?.OnEditRequested(item);
    }

    protected override void LoadItem(CommunityScreen_MapsList_Item item)
    {
      // Setting the client here routes the item's requests back through this list. UnloadItem
      // clears it again, so an item sitting in the pool forwards nothing.
      item.Client = (CommunityScreen_MapsList_Item.IClient) this;
    }

    protected override void UnloadItem(CommunityScreen_MapsList_Item item)
    {
      item.Client = (CommunityScreen_MapsList_Item.IClient) null;
    }

    public new interface IClient : MapsList<CommunityScreen_MapsList_Item, CommunityScreen_MapsList_Item.IClient, CommunityScreen_MapsList.IClient>.IClient
    {
      void OnDeleteRequested(CommunityScreen_MapsList_Item item);

      void OnDownloadRequested(CommunityScreen_MapsList_Item item);

      void OnEditRequested(CommunityScreen_MapsList_Item item);
    }
  }
}
