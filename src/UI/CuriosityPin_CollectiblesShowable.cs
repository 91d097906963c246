/*
 * Lists the loot a collectible grants to the local empire. Bind reads the collectible's extended
 * info from the game snapshot and keeps only loot whose empire index matches the local empire. It
 * then sizes the container's children to that count from the prefab and refreshes each item with
 * its loot. When showing ends, it plays a sound and raises CollectiblesFinishedShowing.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.Wwise.Audio;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  [ExecuteInEditMode]
  public class CuriosityPin_CollectiblesShowable : UIShowable
  {
    [SerializeField]
    private UITransform collectibleItemsContainer;
    [SerializeField]
    private Transform collectibleItemPrefab;
    [SerializeField]
    private AudioEventHandleReference bonusFlyingAudioEvent;
    /// <summary>
    /// Reused across binds and cleared only by a bind that has loot.
    /// </summary>
    private List<LootInfo> lootInfos = new List<LootInfo>();

    public event Action CollectiblesFinishedShowing;

    public void Bind(ref CollectibleInfo collectibleInfo)
    {
      GameSnapshot.Data.ExtendedCollectibleInfo extendedCollectible = Snapshots.GameSnapshot.PresentationData.ExtendedInfoPerCollectibleInfoIndex[collectibleInfo.PoolAllocationIndex];
      int loots = (int) extendedCollectible.LootCount;
      // With no loot, Bind returns before clearing, so items from an earlier binding are left as
      // they were.
      if (loots == 0)
        return;
      this.lootInfos.Clear();
      for (int index = 0; index < loots; ++index)
      {
        LootInfo lootInfo = extendedCollectible[index];
        if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == lootInfo.EmpireIndex)
          this.lootInfos.Add(lootInfo);
      }
      // Children are reserved first so that RefreshChildren has one item for each filtered loot
      // entry.
      this.collectibleItemsContainer.ReserveChildren(this.lootInfos.Count, this.collectibleItemPrefab, "CuriosityCollectibleItem");
      this.collectibleItemsContainer.RefreshChildren<CuriosityCollectibleItem, LootInfo>((IList<LootInfo>) this.lootInfos, (UITransform.RefreshChildDelegate<CuriosityCollectibleItem, LootInfo>)((collectibleItem, lootInfo, index) => collectibleItem.Refresh(lootInfo)));
    }

    public void Unbind()
    {
    }

    protected override void OnEndShow(bool instant)
    {
      base.OnEndShow(instant);
      // The audio service may be null here; the finished event is raised either way.
      UIServiceAccessManager.AudioService?.Post2DEvent(this.bonusFlyingAudioEvent.Value);
      Action collectiblesFinishedShowing = this.CollectiblesFinishedShowing;
      if (collectiblesFinishedShowing == null)
        return;
      collectiblesFinishedShowing();
    }
  }
}
