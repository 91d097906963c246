/*
 * Shows one battle contender: a header and a scrolling list of participant rows taken from a
 * prefab pool. Load sets up the scroll view and the pool, and then DoPostLoad reserves rows,
 * post-loads them and wires the header to the aftermath screen. Bind and Refresh filter the
 * contender's participants into workingParticipantInfos, then match them by GUID against
 * currentAftermathParticipantItems. Matching rows are refreshed in place, new participants get
 * rows from the pool, and leftover rows are unbound and returned. PreUnload and Unbind release
 * every row through the same path.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;
using Cyrotor.UI.Translations;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.UI
{
  public class BattleAftermathScreen_Contender : UIShowable
  {
    /// <summary>
    /// Participants kept by FillParticipantInfos for the current refresh, in the contender's order.
    /// It is rebuilt on each Refresh.
    /// </summary>
    ListOfStruct<ParticipantAftermathInfo> workingParticipantInfos = new ListOfStruct<ParticipantAftermathInfo>();

    /// <summary>
    /// Rows currently bound, in display order. During RefreshParticipantItems a row's slot is set
    /// to null once it has been moved, and null slots are skipped when searching or releasing.
    /// </summary>
    List<BattleAftermathScreen_Contender_ParticipantItem> currentAftermathParticipantItems = new List<BattleAftermathScreen_Contender_ParticipantItem>();

    #region Serialized Unity Fields

    [SerializeField]
    private BattleAftermathScreen_Contender_Header header;

    [SerializeField]
    private UIScrollView aftermathParticipantScrollview;

    [SerializeField]
    private PrefabReference aftermathParticipantItemPrefab;

    [SerializeField]
    private UITransform aftermathParticipantItemsTable;

    #endregion

    private Pool<BattleAftermathScreen_Contender_ParticipantItem> aftermathParticipantItemsPool;

    private IBattleAftermathScreen battleAftermathScreen;

    public IEnumerator DoPostLoad(IBattleAftermathScreen battleAftermathScreen)
    {
      this.battleAftermathScreen = battleAftermathScreen;

      this.header.PostLoad(battleAftermathScreen);

      // Puts twelve rows in the pool ahead of time. The loop below finds them as children of the
      // table, so it must run after this call.
      aftermathParticipantItemsPool.ReserveItems(12);

      BattleAftermathScreen_Contender_ParticipantItem[] aftermathParticipantItems = aftermathParticipantItemsTable.GetComponentsInChildren<BattleAftermathScreen_Contender_ParticipantItem>();
      int aftermathParticipantItemsLength = aftermathParticipantItems?.Length ?? 0;

      // Each item runs its full DoPostLoad before the next one starts
      for (int i = 0; i < aftermathParticipantItemsLength; i++)
      {
        // Rows start hidden and stay that way until a participant is bound to them.
        aftermathParticipantItems[i].UITransform.VisibleSelf = false;
        yield return aftermathParticipantItems[i].DoPostLoad();
      }
    }

    public void PreUnload()
    {
      int currentAftermathParticipantItemsCount = currentAftermathParticipantItems?.Count ?? 0;

      for (int i = 0; i < currentAftermathParticipantItemsCount; i++)
      {
        // PreUnload runs on each bound row before ReleaseParticipantItems unbinds it and returns
        // it to the pool.
        currentAftermathParticipantItems[i]?.PreUnload();
      }

      ReleaseParticipantItems();

      this.header.PreUnload();

      this.battleAftermathScreen = null;
    }

    public void Bind(ref BattleAftermathInfo battleAftermathInfo, ref BattleContenderAftermathInfo battleContenderAftermathInfo)
    {
      ArmyFlags battleAftermathContenderArmyFlags = 0;

      // ArmyFlags stays 0 when the contender has no main participant. The header is still bound
      // with the empire index.
      int indexOfMainParticipant = battleContenderAftermathInfo.IndexOfMainParticipant();
      if (indexOfMainParticipant >= 0)
      {
        battleAftermathContenderArmyFlags = battleContenderAftermathInfo.ParticipantAftermathInfos[indexOfMainParticipant].ArmyFlags;
      }

      header.Bind(battleContenderAftermathInfo.EmpireIndex, battleAftermathContenderArmyFlags);

      // Bind has already set the header's empire index, so the header's Refresh sees no change and
      // does not bind again.
      this.Refresh(ref battleAftermathInfo, ref battleContenderAftermathInfo);
    }

    public void Unbind()
    {
      this.header.Unbind();

      this.ReleaseParticipantItems();
    }

    public void Refresh(ref BattleAftermathInfo battleAftermathInfo, ref BattleContenderAftermathInfo battleContenderAftermathInfo)
    {
      this.header.Refresh(ref battleAftermathInfo, ref battleContenderAftermathInfo);
      this.FillParticipantInfos(ref battleContenderAftermathInfo);
      this.RefreshParticipantItems();
    }

    protected override void Load()
    {
      // The scroll view is loaded before the base load and the pool. The pool's load and unload
      // callbacks set each row's tooltip anchor.
      aftermathParticipantScrollview.LoadIfNecessary();

      base.Load();

      this.aftermathParticipantItemsPool.Load(this.aftermathParticipantItemsTable, this.aftermathParticipantItemPrefab,
        (item) => LoadParticipantItem(item),
        (item) => UnloadParticipantItem(item));
    }

    protected override void Unload()
    {
      // The pool is unloaded before the base unload, which reverses the order used in Load.
      aftermathParticipantItemsPool.Unload();

      base.Unload();
    }

    protected override void OnTransformGlobalSizeChanged()
    {
      // Caps the scroll view so it fits in the height left below the point where it starts inside
      // this component. With 800 available and GlobalRect.y values of 220 for the scroll view and
      // 100 for this component, MaxHeight becomes 800 - 120 = 680.
      float offsetBetweenMaxHeightAndHeaderBottom = PositioningUtils.GetRightSelectionWindowMaximumHeight(this.UITransform.TopAnchor, this.UITransform.BottomAnchor);

      aftermathParticipantScrollview.MaxHeight = offsetBetweenMaxHeightAndHeaderBottom - (aftermathParticipantScrollview.UITransform.GlobalRect.y - this.UITransform.GlobalRect.y);
    }

    /// <summary>
    /// Skipping participants who should not be displayed to the user.
    /// </summary>
    private void FillParticipantInfos(ref BattleContenderAftermathInfo battleContenderAftermathInfo)
    {
      workingParticipantInfos.Clear();

      int participantAftermathInfosLength = battleContenderAftermathInfo.ParticipantAftermathInfos?.Length ?? 0;

      for (int i = 0; i < participantAftermathInfosLength; i++)
      {
        ref ParticipantAftermathInfo participantAftermathInfo = ref battleContenderAftermathInfo.ParticipantAftermathInfos[i];

        int battleUnitAftermathInfosLength = participantAftermathInfo.BattleUnitAftermathInfos?.Length ?? 0;

        // A participant is kept only when its GUID is valid, its role is neither RaidCaptive nor
        // Invalid, and it has at least one unit entry.
        if (participantAftermathInfo.ParticipantGUID.IsValid && participantAftermathInfo.ParticipantRole != ParticipantRole.RaidCaptive &&
            participantAftermathInfo.ParticipantRole != ParticipantRole.Invalid && battleUnitAftermathInfosLength > 0)
        {
          workingParticipantInfos.Add(ref participantAftermathInfo);
        }
      }
    }

    private void RefreshParticipantItems()
    {
      int participantInfoCount = workingParticipantInfos?.Length ?? 0;
      int offset = 0;

      for (int i = 0; i < participantInfoCount; i++)
      {
        ref ParticipantAftermathInfo participantInfo = ref workingParticipantInfos.Data[i];

        BattleAftermathScreen_Contender_ParticipantItem item = null;
        // Searching from offset skips the rows already placed for earlier participants.
        int existingBindingIndex = IndexOfParticipantItem(participantInfo.ParticipantGUID, offset);

        if (existingBindingIndex >= 0)
        {
          item = currentAftermathParticipantItems[existingBindingIndex];
          // Empties the old slot so the row is not released or found again. The row is then
          // inserted at its new position.
          currentAftermathParticipantItems[existingBindingIndex] = null;

          item.Refresh(ref participantInfo);
        }
        else
        {
          // Grab items from the pool
          item = aftermathParticipantItemsPool.GetOrCreateItem();

          // bind the current info to it
          item.Bind(ref participantInfo);
        }

        // Inserting shifts the remaining old entries to the right. For old rows [A,B,C] and
        // participants [C,A], the list becomes [C,A,B,null] after C and [C,A,null,B,null] after A.
        // Release from index 2 then returns B and leaves [C,A].
        currentAftermathParticipantItems.Insert(offset ++, item);
      }

      // Any leftover item should be released so do it now
      ReleaseParticipantItems(offset);

      for (int i = 0; i < participantInfoCount; i++)
      {
        // Ensure that everything is correctly ordered
        currentAftermathParticipantItems[i].transform.SetSiblingIndex(i);
      }
    }

    private int IndexOfParticipantItem(SimulationEntityGUID participantGUID, int startIndex = 0)
    {
      int count = currentAftermathParticipantItems.Count;

      for (int i = startIndex; i < count; i++)
      {
        BattleAftermathScreen_Contender_ParticipantItem item = currentAftermathParticipantItems[i];
        if(item != null && item.ParticipantGUID == participantGUID)
        {
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Unbinds each non-null row from startIndex onward and returns it to the pool, then drops
    /// those entries and the null slots from the list. With the default of 0, every row is
    /// released.
    /// </summary>
    private void ReleaseParticipantItems(int startIndex = 0)
    {
      int count = currentAftermathParticipantItems.Count;
      for (int i = startIndex; i < count; i++)
      {
        currentAftermathParticipantItems[i]?.Unbind();
        if (currentAftermathParticipantItems[i] != null)
        {
          aftermathParticipantItemsPool.ReleaseItem(currentAftermathParticipantItems[i]);
        }
      }

      currentAftermathParticipantItems.RemoveRange(startIndex, count - startIndex);
    }

    private void LoadParticipantItem(BattleAftermathScreen_Contender_ParticipantItem item)
    {
      item.SetTooltipAnchor(item.UITransform, UITooltipAnchorMode.AroundWindow);
    }

    private void UnloadParticipantItem(BattleAftermathScreen_Contender_ParticipantItem item)
    {
      item.SetTooltipAnchor(item.UITransform, UITooltipAnchorMode.None);
    }
  }
}
