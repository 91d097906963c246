/*
 * Window for a settlement owned by a minor faction. It shows header, status and ideologies panels,
 * plus either a trade or a relations panel, chosen by a pair of opposed toggles. A request made
 * through SelectExtractor opens the window on the trade panel and is applied to it on the next
 * Refresh, then dropped. While presentation runs, it hides itself when the cursor settlement is no
 * longer minor faction owned, and reopens when the cursor moves to another settlement. It can show
 * only after the game, settlement cursor and patronage snapshots have each refreshed since start.
 */
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Layouts;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class MinorFactionScreen : GameWindow
  {
    [Header("Panels")]
    [SerializeField]
    private UITransform rightPanelsParent;
    [SerializeField]
    private UITable1D panelsTable;
    [SerializeField]
    private MinorFactionHeaderPanel minorFactionHeaderPanel;
    [SerializeField]
    private MinorFactionStatusPanel minorFactionStatusPanel;
    [SerializeField]
    private MinorFactionIdeologiesPanel minorFactionIdeologiesPanel;
    [SerializeField]
    private MinorFactionTradePanel minorFactionTradePanel;
    [SerializeField]
    private UIToggle minorFactionTradePanelToggle;
    [SerializeField]
    private MinorFactionRelationsPanel minorFactionRelationsPanel;
    [SerializeField]
    private UIToggle minorFactionRelationsPanelToggle;
    [SerializeField]
    private SettlementScreen_DebugPanel settlementScreenDebugPanel;
    [SerializeField]
    private float backgroundHeightOffset = 25f;
    /// <summary>
    /// Settlement captured in OnBeginShow and reset to Zero on hide. It is compared with the cursor
    /// to detect a switch of settlement.
    /// </summary>
    private SimulationEntityGUID settlementGUID = SimulationEntityGUID.Zero;
    /// <summary>
    /// Its IsValid decides which panel opens, and Refresh resets it to Zero once handled.
    /// </summary>
    private SimulationEntityGUID pendingExtractorSelection = SimulationEntityGUID.Zero;

    /// <summary>
    /// Subscriptions are forwarded straight to the trade panel, so handlers are attached to that
    /// panel, not to this window.
    /// </summary>
    public event System.Action SelectedExtractorChanged
    {
      add => this.minorFactionTradePanel.SelectedExtractorChanged += value;
      remove => this.minorFactionTradePanel.SelectedExtractorChanged -= value;
    }

    public SimulationEntityGUID SelectedExtractor => this.minorFactionTradePanel.SelectedExtractorGUID;

    public override bool CatchInputEvent(ref InputEvent inputEvent)
    {
      if (base.CatchInputEvent(ref inputEvent))
        return true;
      // An exit event the base window did not catch is offered to the trade panel while that panel
      // is shown. If TryCatchExitEvent returns false, the event stays uncaught.
      return inputEvent.IsExitEvent() && ((UIAbstractShowable) this.minorFactionTradePanel).Shown && this.minorFactionTradePanel.TryCatchExitEvent();
    }

    public override void OnLocalEmpireChange(int localEmpireIndex)
    {
      base.OnLocalEmpireChange(localEmpireIndex);
      this.Dirtyfy();
    }

    /// <summary>
    /// This only records the request and marks the window dirty; the trade panel receives it during
    /// Refresh.
    /// </summary>
    public void SelectExtractor(SimulationEntityGUID extractorSelection)
    {
      this.pendingExtractorSelection = extractorSelection;
      this.Dirtyfy();
    }

    /// <summary>
    /// Event subscriptions are made after the relations panel's startup completes.
    /// OnPresentationShuttingDown removes them before the sub-panels shut down.
    /// </summary>
    public override IEnumerator OnPresentationStarted()
    {
      yield return base.OnPresentationStarted();
      this.minorFactionIdeologiesPanel.OnPresentationStarted();
      yield return this.minorFactionRelationsPanel.OnPresentationStarted();
      GodMode.Toggled += new System.Action<bool>(this.GodMode_Toggled);
      Snapshots.SettlementCursorSnapshot.PresentationDataChanged += new System.Action(this.SettlementCursorSnapshot_PresentationDataChanged);
      this.settlementScreenDebugPanel.OnPresentationStarted();
    }

    public override void OnPresentationShuttingDown()
    {
      Snapshots.SettlementCursorSnapshot.PresentationDataChanged -= new System.Action(this.SettlementCursorSnapshot_PresentationDataChanged);
      GodMode.Toggled -= new System.Action<bool>(this.GodMode_Toggled);
      this.minorFactionIdeologiesPanel.OnPresentationShuttingDown();
      this.minorFactionRelationsPanel.OnPresentationShuttingDown();
      this.settlementScreenDebugPanel.OnPresentationShuttingDown();
      base.OnPresentationShuttingDown();
    }

    protected override void Load()
    {
      // The toggles are loaded before base.Load so their Switch events can be subscribed right
      // after it.
      this.minorFactionRelationsPanelToggle.LoadIfNecessary();
      this.minorFactionTradePanelToggle.LoadIfNecessary();
      base.Load();
      this.minorFactionRelationsPanelToggle.Switch += new System.Action<IUIToggle, bool>(this.RelationsPanelToggle_Switch);
      this.minorFactionTradePanelToggle.Switch += new System.Action<IUIToggle, bool>(this.TradePanelToggle_Switch);
    }

    protected override void Unload()
    {
      this.minorFactionRelationsPanelToggle.Switch -= new System.Action<IUIToggle, bool>(this.RelationsPanelToggle_Switch);
      this.minorFactionTradePanelToggle.Switch -= new System.Action<IUIToggle, bool>(this.TradePanelToggle_Switch);
      base.Unload();
    }

    protected override IEnumerator PostLoad()
    {
      yield return base.PostLoad();
      this.minorFactionHeaderPanel.PostLoad();
      this.minorFactionTradePanel.PostLoad();
      this.settlementScreenDebugPanel.PostLoad();
    }

    protected override void PreUnload()
    {
      this.minorFactionHeaderPanel.PreUnload();
      this.minorFactionTradePanel.PreUnload();
      this.settlementScreenDebugPanel.PreUnload();
      base.PreUnload();
    }

    protected override bool IsReadyForShowing() => base.IsReadyForShowing() && Snapshots.GameSnapshot.HasBeenRefreshedSinceStarted && Snapshots.SettlementCursorSnapshot.HasBeenRefreshedSinceStarted && Snapshots.MinorPatronageSnapshot.HasBeenRefreshedSinceStarted;

    protected override void OnBeginShow(bool instant)
    {
      base.OnBeginShow(instant);
      this.settlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
      this.minorFactionHeaderPanel.Show(instant);
      // A pending selection picks trade as the initial panel, otherwise relations. Only the toggle
      // states are set here; UpdateTogglesAndTheirPanels shows the matching panel.
      bool hasPendingExtractorSelection = this.pendingExtractorSelection.IsValid;
      this.minorFactionRelationsPanelToggle.State = !hasPendingExtractorSelection;
      this.minorFactionTradePanelToggle.State = hasPendingExtractorSelection;
      this.settlementScreenDebugPanel.Bind(Snapshots.SettlementCursorSnapshot.PresentationData);
    }

    protected override void OnBeginHide(bool instant)
    {
      base.OnBeginHide(instant);
      // Trade items are cleared and the settlement is forgotten, so the next show starts from the
      // cursor's current settlement.
      this.minorFactionTradePanel.ClearItems();
      this.settlementGUID = SimulationEntityGUID.Zero;
      this.HidePanels(instant);
      this.settlementScreenDebugPanel.Unbind();
    }

    protected override void Refresh()
    {
      SettlementCursorSnapshot.Data presentationData = Snapshots.SettlementCursorSnapshot.PresentationData;
      this.minorFactionHeaderPanel.RefreshNow();
      // The status panel is shown here on every refresh, then refreshed immediately.
      this.minorFactionStatusPanel.Show(false);
      this.minorFactionStatusPanel.RefreshNow();
      this.minorFactionIdeologiesPanel.Refresh();
      this.UpdateTogglesAndTheirPanels();
      // The selection is applied only if the trade panel ended up shown. Either way the request is
      // consumed, so no later refresh retries it.
      if (this.pendingExtractorSelection.IsValid)
      {
        if (((UIAbstractShowable) this.minorFactionTradePanel).Shown)
        {
          // RefreshNow runs just before SelectExtractor, so the selection works on freshly
          // refreshed content.
          this.minorFactionTradePanel.RefreshNow();
          this.minorFactionTradePanel.SelectExtractor(this.pendingExtractorSelection);
        }
        this.pendingExtractorSelection = SimulationEntityGUID.Zero;
      }
      this.settlementScreenDebugPanel.UpdateVisibility(this.settlementScreenDebugPanel.ShouldBeShown(presentationData));
      this.settlementScreenDebugPanel.Dirtyfy();
      // The background height is the panel table's height plus an offset. For example, a table of
      // 400 with the default offset of 25 gives 425.
      this.rightPanelsParent.Height = this.panelsTable.UITransform.Height + this.backgroundHeightOffset;
    }

    private void UpdateTogglesAndTheirPanels()
    {
      // With the flags at None, the trade toggle is set interactive.
      UIFailureFlags uiFailureFlags = UIFailureFlags.None;
      this.minorFactionTradePanelToggle.UITransform.InteractiveSelf = uiFailureFlags == UIFailureFlags.None;
      // Exactly one panel ends up shown: trade when its toggle is on and interactive, relations in
      // every other case. The other panel is hidden instantly.
      if (this.minorFactionTradePanelToggle.State && this.minorFactionTradePanelToggle.IsInteractive)
      {
        this.minorFactionRelationsPanelToggle.State = false;
        this.minorFactionRelationsPanel.Hide(true);
        this.minorFactionTradePanelToggle.State = true;
        this.minorFactionTradePanel.Show(false);
      }
      else
      {
        this.minorFactionTradePanelToggle.State = false;
        this.minorFactionTradePanel.Hide(true);
        this.minorFactionRelationsPanelToggle.State = true;
        this.minorFactionRelationsPanel.Show(false);
      }
    }

    private void HidePanels(bool instant)
    {
      this.minorFactionRelationsPanel.Hide(instant);
      this.minorFactionTradePanel.Hide(instant);
    }

    private void SettlementCursorSnapshot_PresentationDataChanged()
    {
      // Cursor changes are ignored while the window is hidden.
      if (!this.Shown)
        return;
      // The cursor is no longer on a settlement owned by a minor faction, so the window closes.
      if (!Snapshots.SettlementCursorSnapshot.PresentationData.IsOwnedByMinorFaction())
      {
        WindowsUtils.HideWindow(this);
      }
      else
      {
        SimulationEntityGUID settlementGuid = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;
        // For the same settlement nothing happens. A different settlement is handled by hiding and
        // reshowing, so OnBeginShow captures the new GUID.
        if (!(this.settlementGUID != settlementGuid))
          return;
        WindowsUtils.HideWindow(this);
        WindowsUtils.ShowWindow(this);
      }
    }

    private void GodMode_Toggled(bool toggled) => this.Dirtyfy();

    /// <summary>
    /// Keeps the two toggles opposite before deciding which panel shows.
    /// </summary>
    private void TradePanelToggle_Switch(IUIToggle toggle, bool state)
    {
      this.minorFactionRelationsPanelToggle.State = !state;
      this.UpdateTogglesAndTheirPanels();
    }

    private void RelationsPanelToggle_Switch(IUIToggle toggle, bool state)
    {
      this.minorFactionTradePanelToggle.State = !state;
      this.UpdateTogglesAndTheirPanels();
    }
  }
}
