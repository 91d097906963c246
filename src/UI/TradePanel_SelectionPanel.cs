/*
 * Shows one available trade road for a chosen extractor and lets the player pick a transport mode
 * and buy it. Refresh finds the extractor in the trade availability snapshot, caches the seller,
 * tile and deposit indices, fills the labels, selects the cheapest valid transport mode and shows
 * its cost and buy conditions. The transport mode items are created in PostLoad, one per non-None
 * path type, and report toggles through SwitchOn. That handler reselects the mode and recomputes
 * the cost from a fresh lookup. Buying posts a trade road order built from the cached deposit
 * index and selected mode, then hides the panel.
 */
using System;
using System.Text;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class TradePanel_SelectionPanel : UIShowable
  {
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel resourceTitle;
    [SerializeField]
    private ResourcePinCompagnon resourceCompagnon;
    [SerializeField]
    private UIAbstractImage resourceBackground;
    [SerializeField]
    private UILabel countersLabel;
    [SerializeField]
    private UILabel baseSetupCostLabel;
    [SerializeField]
    private UITransform transportItemsGroup;
    [SerializeField]
    private TradePanel_TransportModeItem transportItemSample;
    /// <summary>
    /// Indexed by path type value and sized in PostLoad; the None slot stays null.
    /// </summary>
    private TradePanel_TransportModeItem[] allTransportItemsPerPathType;
    [SerializeField]
    private UILabel transportNoPathLabel;
    /// <summary>
    /// Set to the cheapest valid mode by RefreshTransportMethod and reset to None on hide.
    /// </summary>
    private TradeRoadPathTypes selectedTransport;
    [SerializeField]
    private UILabel setupCostLabel;
    [SerializeField]
    private UIButton nextButton;
    [SerializeField]
    private UIButton previousButton;
    [SerializeField]
    private UIButton closeButton;
    [SerializeField]
    private UIButton buyButton;
    private SimulationEntityGUID lastExtractorGuid = SimulationEntityGUID.Zero;
    /// <summary>
    /// Holds the seller index from the road info; -1 means nothing is loaded.
    /// </summary>
    private int empireIndex = -1;
    /// <summary>
    /// Keeps Refresh's empire argument so TransportModeItem_SwitchOn can repeat the same snapshot
    /// lookup.
    /// </summary>
    private int lookupEmpireIndex = -1;
    private int tileIndex = -1;
    private int depositIndex = -1;
    private bool isResourceForwarded;
    /// <summary>
    /// Reused for the buy tooltip and cleared after each use, so each refresh starts empty.
    /// </summary>
    private StringBuilder stringBuilder = new StringBuilder();

    public SimulationEntityGUID ExtractorGuid => lastExtractorGuid;
    public Action OnCloseButtonLeftClick;

    public void PostLoad()
    {
      // Four path type slots, with one of them None, leave three items to reserve. If None were
      // slot 0, slots 1, 2 and 3 would take instances 0, 1 and 2.
      int length = 4;
      allTransportItemsPerPathType = new TradePanel_TransportModeItem[length];
      int itemCount = 3;
      transportItemsGroup.ReserveChildren(itemCount, transportItemSample.transform);

      TradePanel_TransportModeItem[] transportItemsInstances = transportItemsGroup.GetComponentsInChildren<TradePanel_TransportModeItem>();
      var instanceOffset = 0;
      for (int pathTypeIndex = 0; pathTypeIndex < length; ++pathTypeIndex)
      {
        TradeRoadPathTypes pathType = (TradeRoadPathTypes) pathTypeIndex;
        if (pathType == TradeRoadPathTypes.None)
          continue;

        // instanceOffset advances only for non-None slots, so the instances are used in order
        // without gaps.
        TradePanel_TransportModeItem instance = transportItemsInstances[instanceOffset++];
        
        instance.Bind(pathType);
        instance.SwitchOn += TransportModeItem_SwitchOn;
        allTransportItemsPerPathType[pathTypeIndex] = instance;
      }
    }

    public void PreUnload()
    {
      // Null-safe, so PreUnload also works when PostLoad never ran or PreUnload is called twice.
      int itemCount = allTransportItemsPerPathType?.Length ?? 0;
      for (int itemIndex = 0; itemIndex < itemCount; ++itemIndex)
      {
        TradePanel_TransportModeItem item = allTransportItemsPerPathType[itemIndex];
        if (item != null)
        {
          item.SwitchOn -= TransportModeItem_SwitchOn;
          item.Unbind();
        }
      }
      allTransportItemsPerPathType = null;
    }

    /// <summary>
    /// Returns false and clears the cached indices when the GUID is invalid or not found, leaving
    /// the labels as they were. Forward trades search the other empire's forward list; other trades
    /// search the current empire's list.
    /// </summary>
    public bool Refresh(int otherEmpireIndex, bool isForwardTrade, SimulationEntityGUID extractorGuid)
    {
      lastExtractorGuid = extractorGuid;

      if (!lastExtractorGuid.IsValid)
      {
        Clear();
        return false;
      }
      AvailableTradeRoadInfo availableTradeRoadInfo = new AvailableTradeRoadInfo();
      if (!TryFindInfo(otherEmpireIndex, isForwardTrade, out availableTradeRoadInfo))
      {
        Clear();
        Diagnostics.LogError($"AvailableTradeRoadInfo could not be found for Extractor '{lastExtractorGuid}'");
        return false;
      }
      empireIndex = availableTradeRoadInfo.SellerIndex;
      lookupEmpireIndex = otherEmpireIndex;
      tileIndex = availableTradeRoadInfo.TileIndex;
      depositIndex = availableTradeRoadInfo.DepositIndex;
      isResourceForwarded = availableTradeRoadInfo.IsForward;

      title.Text = TextUtils.Localize("%DiplomaticTradePanelSelectionPanelTitle", GameUtils.GetEmpireName(otherEmpireIndex), false);
      resourceTitle.Text = Utils.DataUtils.GetTitle(Presentation.Presentation.PresentationUIController.ResourcesDefinition[(int) availableTradeRoadInfo.Resource].Name);
      baseSetupCostLabel.Text = FormatUtils.FormatMoneyCost(availableTradeRoadInfo.LicenseCost, true, true, true, "");

      resourceCompagnon.Bind(availableTradeRoadInfo.Resource);
      resourceCompagnon.Refresh();
      GameUtils.FillEmpireGradient(availableTradeRoadInfo.SellerIndex, resourceBackground.Gradient);
      // This must run before RefreshTotalCost, because it sets selectedTransport to the cheapest
      // valid mode, and the cost is read for that mode.
      RefreshTransportMethod(availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType);
      RefreshTotalCost(ref availableTradeRoadInfo);

      Presentation.Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(PresentationTradeRoadController.TradeRoadDisplayType.SelectedExtractor, otherEmpireIndex, availableTradeRoadInfo.TileIndex);

      // The next and previous buttons and the counter are hidden on every refresh.
      nextButton.UITransform.VisibleSelf = false;
      previousButton.UITransform.VisibleSelf = false;
      countersLabel.enabled = false;

      return true;
    }

    /// <summary>
    /// Only the cached indices are reset; lookupEmpireIndex, the labels and the selected transport
    /// are left unchanged.
    /// </summary>
    public void Clear()
    {
      empireIndex = -1;
      tileIndex = -1;
      depositIndex = -1;
      isResourceForwarded = false;
    }

    protected override void Load()
    {
      nextButton.LoadIfNecessary();
      previousButton.LoadIfNecessary();
      closeButton.LoadIfNecessary();
      buyButton.LoadIfNecessary();

      base.Load();

      nextButton.LeftClick += NextButton_LeftClick;
      previousButton.LeftClick += PreviousButton_LeftClick;
      closeButton.LeftClick += CloseButton_LeftClick;
      buyButton.LeftClick += BuyButton_LeftClick;
    }

    protected override void Unload()
    {
      nextButton.LeftClick -= NextButton_LeftClick;
      previousButton.LeftClick -= PreviousButton_LeftClick;
      closeButton.LeftClick -= CloseButton_LeftClick;
      buyButton.LeftClick -= BuyButton_LeftClick;

      base.Unload();
    }

    /// <summary>
    /// Resets the deposit and the selection, then switches the road display back to the imports of
    /// the empire in the settlement cursor snapshot.
    /// </summary>
    protected override void OnBeginHide(bool instant)
    {
      base.OnBeginHide(instant);

      depositIndex = -1;
      resourceCompagnon.Unbind();
      selectedTransport = TradeRoadPathTypes.None;

      Presentation.Presentation.PresentationTradeRoadController.ChangeTradeRoadVisibility(PresentationTradeRoadController.TradeRoadDisplayType.ImportsFromSelectedEmpire, Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex);
    }

    /// <summary>
    /// Linear search by lastExtractorGuid in which the first match wins. In the forward case the
    /// bound is the entry's Count, which may be below the array length. On a miss, result is the
    /// default value.
    /// </summary>
    private bool TryFindInfo(int otherEmpireIndex, bool isForward, out AvailableTradeRoadInfo result)
    {
      AvailableTradeRoadInfo[] availableTradeRoadInfos = isForward ? Snapshots.TradeAvailableSnapshot.PresentationData.AvailableForwardTradeRoadsPerEmpire[otherEmpireIndex].AvailableForwardTradeRoads : Snapshots.TradeAvailableSnapshot.PresentationData.CurrentEmpireAvailableTradeRoad;
      int infoCount = isForward ? Snapshots.TradeAvailableSnapshot.PresentationData.AvailableForwardTradeRoadsPerEmpire[otherEmpireIndex].Count : Snapshots.TradeAvailableSnapshot.PresentationData.CurrentEmpireAvailableTradeRoad.Length;
      for (int infoIndex = 0; infoIndex < infoCount; ++infoIndex)
      {
        if (availableTradeRoadInfos[infoIndex].ExtractorGuid == lastExtractorGuid)
        {
          result = availableTradeRoadInfos[infoIndex];
          return true;
        }
      }
      result = default(AvailableTradeRoadInfo);
      return false;
    }

    /// <summary>
    /// Uses the path info of selectedTransport; with None selected this reads the None slot; when
    /// the path array is null or has no such slot, an empty cost is shown instead.
    /// </summary>
    private void RefreshTotalCost(ref AvailableTradeRoadInfo availableTradeRoadInfo)
    {
      AvailableTradeRoadPathInfo[] pathInfoPerPathType = availableTradeRoadInfo.AvailableTradeRoadPathInfoPerPathType;
      string formattedTotalCost = (pathInfoPerPathType != null && (int) selectedTransport < pathInfoPerPathType.Length) ? FormatUtils.FormatMoneyCost(pathInfoPerPathType[(int) selectedTransport].TotalCost, false, true, false, "") : string.Empty;
      setupCostLabel.Text = formattedTotalCost;

      // The tooltip is the localized description followed by the translated failure messages. The
      // NotEnoughMoney message receives the formatted total cost as its parameter.
      this.stringBuilder.Append(TextUtils.Localize("%DiplomaticTradePanelSelectionPanelBuyButtonDescription"));
      FailureUtils.GenerateFailures(availableTradeRoadInfo.FailureFlags).AppendParam(TradeFailureFlags.NotEnoughMoney, formattedTotalCost).Translate(this.stringBuilder);
      buyButton.GetTooltip().Message = this.stringBuilder.ToString();
      this.stringBuilder.Clear();

      // Gated on the road-level failure flags, not on those of the selected path.
      buyButton.UITransform.InteractiveSelf = availableTradeRoadInfo.FailureFlags == TradeFailureFlags.None;
    }

    /// <summary>
    /// Refreshes each non-None item and picks the cheapest path among those the items accept.
    /// Because the cost comparison is strict, the first of equal costs wins: with costs 50, 30 and
    /// 30 in slots 1, 2 and 3, slot 2 is chosen. When no path is valid, the group is hidden, the
    /// no-path label is shown, and false is returned with selectedTransport unchanged.
    /// </summary>
    private bool RefreshTransportMethod(AvailableTradeRoadPathInfo[] pathInfoPerPathType)
    {
      bool isAnyValid = false;
      int selectedPathTypeIndex = -1;
      FixedPoint selectedPathTypeCost = FixedPoint.Zero;

      int itemCount = pathInfoPerPathType != null ? pathInfoPerPathType.Length : 0;
      for (int itemIndex = 0; itemIndex < itemCount; ++itemIndex)
      {
        if (itemIndex == (int) TradeRoadPathTypes.None)
          continue;

        ref AvailableTradeRoadPathInfo pathInfo = ref pathInfoPerPathType[itemIndex];

        TradePanel_TransportModeItem item = allTransportItemsPerPathType[itemIndex];
        if (item == null || !item.Refresh(ref pathInfoPerPathType[itemIndex]))
          continue;

        isAnyValid = true;
        if (selectedPathTypeIndex < 0 || selectedPathTypeCost > pathInfo.PathCost)
        {
          selectedPathTypeCost = pathInfo.PathCost;
          selectedPathTypeIndex = itemIndex;
        }
      }

      transportItemsGroup.VisibleSelf = isAnyValid;
      transportNoPathLabel.UITransform.VisibleSelf = !isAnyValid;

      if (!isAnyValid)
        return false;

      // Resetting to None gets past SelectTransportType's equality shortcut, so every toggle is
      // rewritten even when the cheapest mode matches the earlier one.
      selectedTransport = TradeRoadPathTypes.None;
      SelectTransportType((TradeRoadPathTypes) selectedPathTypeIndex);

      return true;
    }

    /// <summary>
    /// Turns on only the toggle whose slot matches the path type; the null None slot is skipped by
    /// the null-conditional call.
    /// </summary>
    private void SelectTransportType(TradeRoadPathTypes pathType)
    {
      if (selectedTransport == pathType)
        return;

      selectedTransport = pathType;

      int pathTypeIndex = (int) pathType;
      int itemCount = allTransportItemsPerPathType?.Length ?? 0;
      for (int itemIndex = 0; itemIndex < itemCount; ++itemIndex)
      {
        allTransportItemsPerPathType[itemIndex]?.SetState(pathTypeIndex == itemIndex);
      }
    }

    private void NextButton_LeftClick(IUIButton source)
    {
    }

    private void PreviousButton_LeftClick(IUIButton source)
    {
    }

    private void CloseButton_LeftClick(IUIButton source)
    {
      OnCloseButtonLeftClick?.Invoke();
    }

    /// <summary>
    /// The deposit index is narrowed to short for the order. Hide then runs OnBeginHide, which
    /// resets the deposit and the selection.
    /// </summary>
    private void BuyButton_LeftClick(IUIButton source)
    {
      OrderCreateTradeRoad orderCreateAqueduct = new OrderCreateTradeRoad()
      {
        DepositIndex = (short) depositIndex,
        TradeRoadPathType = selectedTransport
      };
      SandboxManager.PostOrder(orderCreateAqueduct);

      Hide();
    }
    
    /// <summary>
    /// Looks up the trade info again with the empire index used in Refresh and forward flag, so the cost
    /// reflects the newly chosen mode.
    /// </summary>
    private void TransportModeItem_SwitchOn(TradeRoadPathTypes pathType)
    {
      // The selection changes before the lookup, so when the lookup fails the toggles show the new
      // mode but the cost label keeps the earlier value.
      SelectTransportType(pathType);

      AvailableTradeRoadInfo availableTradeRoadInfo = new AvailableTradeRoadInfo();
      if (!TryFindInfo(lookupEmpireIndex, isResourceForwarded, out availableTradeRoadInfo))
      {
        Diagnostics.LogError($"AvailableTradeRoadInfo could not be found for Extractor '{lastExtractorGuid}'");
        return;
      }
      RefreshTotalCost(ref availableTradeRoadInfo);
    }
  }
}
