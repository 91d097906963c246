/*
 * Specializes the generic maps list for a lobby screen. Each pooled item's client is this list
 * while the item is loaded, so that selection requests and their activate flag reach the list's
 * own client when one is set.
 */
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class LobbyScreen_MapsList : MapsList<LobbyScreen_MapsList_Item, LobbyScreen_MapsList_Item.IClient, LobbyScreen_MapsList.IClient>, LobbyScreen_MapsList_Item.IClient, MapsList_Item<LobbyScreen_MapsList_Item.IClient>.IClient
  {
    public void OnSelectionRequested(LobbyScreen_MapsList_Item item, bool activate)
    {
      this.Client?.OnSelectionRequested(item, activate);
    }

    protected override void LoadItem(LobbyScreen_MapsList_Item item)
    {
      item.Client = (LobbyScreen_MapsList_Item.IClient) this;
    }

    protected override void UnloadItem(LobbyScreen_MapsList_Item item)
    {
      item.Client = (LobbyScreen_MapsList_Item.IClient) null;
    }

    public new interface IClient : MapsList<LobbyScreen_MapsList_Item, LobbyScreen_MapsList_Item.IClient, LobbyScreen_MapsList.IClient>.IClient
    {
      void OnSelectionRequested(LobbyScreen_MapsList_Item item, bool activate);
    }
  }
}
