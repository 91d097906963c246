/*
 * A row in a window listing every settlement, showing one settlement's name, population ratio,
 * fortification, extension count and production-mode picto, with an expandable advanced panel and
 * a camera-focus button. The caller picks one of three modes by which Refresh overload it calls:
 * plain (liberate button), empire-wide construction (participation toggle), or attach/merge
 * against another selected settlement (merge button). Bind builds the DataCache that holds the
 * settlement identity and mode data, and each Refresh updates that cache before redrawing from it.
 * Button and toggle clicks post orders through SandboxManager. Each order's ticket stays non-null
 * while it is in flight, which keeps the matching control non-interactive until a callback clears
 * the ticket.
 */
using System;
using Cyrotor.Graphics.Events;
using Cyrotor.Graphics.Utilities;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  /// <summary>
  /// Bind must come before any Refresh overload, because only the DataCache constructor sets the
  /// readonly SettlementGuid and TileIndex that the click handlers send in orders and camera moves.
  /// </summary>
  public class AllSettlementsWindow_SettlementItem : UIComponent
  {
    /// <summary>
    /// A mutable struct held in a field, so the Refresh calls on it update this copy in place.
    /// Unbind resets it to the default struct.
    /// </summary>
    [NonSerialized]
    public AllSettlementsWindow_SettlementItem.DataCache Cache;
    [SerializeField]
    private AllSettlementsWindow_SettlementItem_Advanced advanced;
    [SerializeField]
    private UITransform capitalPicto;
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel popCountLabel;
    [SerializeField]
    private UILabel fortificationLabel;
    [SerializeField]
    private UILabel extensionsCountLabel;
    [SerializeField]
    private UITransform productionModeGroup;
    [SerializeField]
    private UIImage productionModePicto;
    [SerializeField]
    private UIMaterialModifier productionModeColorer;
    [SerializeField]
    private UITooltip productionModeTooltip;
    [SerializeField]
    private UIButton focusButton;
    [SerializeField]
    private UIToggle expandToggle;
    [SerializeField]
    private UIToggle empireWideParticipationToggle;
    [SerializeField]
    private UITooltip empireWideParticipationToggleTooltip;
    [SerializeField]
    private SettlementActionButton mergeTerritoriesButton;
    [SerializeField]
    private SettlementActionButton liberateSettlementButton;
    [SerializeField]
    private StyleAdditionalTagListeners styleTagsListeners;
    /// <summary>
    /// Style tag that is added while this settlement takes part in the empire-wide construction, so
    /// styles can mark the row.
    /// </summary>
    private static readonly StaticString EmpireWideParticipantTag = new StaticString("EmpireWideParticipant");
    /// <summary>
    /// Non-null while a participate or withdraw order is pending. RefreshEmpireWideState keeps the
    /// toggle locked for as long as it is set.
    /// </summary>
    private PostOrderTicket empireWideOrderTicket;
    /// <summary>
    /// Non-null while an attach or merge order is pending. This keeps the merge button
    /// non-interactive on later refreshes.
    /// </summary>
    private PostOrderTicket attachOrderTicket;
    /// <summary>
    /// Non-null while a liberation order is pending. RefreshLiberateSettlementButton checks it
    /// alongside the validity flag.
    /// </summary>
    private PostOrderTicket liberateOrderTicket;
    /// <summary>
    /// A single object bound to the tooltip once in Load. RefreshProductionMode only changes its
    /// Title and Description, so the tooltip shows the current values without rebinding.
    /// </summary>
    private TitleAndDescription productionModeTooltipTarget = new TitleAndDescription();

    public void PostLoad()
    {
      this.advanced.PostLoad();
    }

    public void PreUnload()
    {
      this.advanced.PreUnload();
    }

    /// <summary>
    /// Starts every bound row collapsed: the toggle is set off and the advanced panel is hidden at
    /// once. Which action control is visible is only decided by the next Refresh overload.
    /// </summary>
    public void Bind(ref AdvancedSettlementInfo settlementInfo)
    {
      this.Cache = new AllSettlementsWindow_SettlementItem.DataCache(ref settlementInfo);
      this.expandToggle.State = false;
      this.advanced.Hide(true);
      this.liberateSettlementButton.Bind(SettlementActionType.LiberateSettlement, TooltipUtils.ActionControls, FailureFlags.None, ActionItemTooltipAutoFill.All);
      this.UITransform.VisibleSelf = true;
    }

    /// <summary>
    /// Replacing the cache with a default struct drops the settlement identity, so a later Refresh
    /// without a new Bind would work with a zero GUID.
    /// </summary>
    public void Unbind()
    {
      this.liberateSettlementButton.Unbind();
      this.advanced.Clear();
      this.UITransform.VisibleSelf = false;
      this.Cache = new AllSettlementsWindow_SettlementItem.DataCache();
    }

    /// <summary>
    /// Plain mode. Only the liberate button is shown, and the participation toggle is forced off
    /// and hidden so a state from an earlier empire-wide refresh does not carry over.
    /// </summary>
    public void Refresh(ref AdvancedSettlementInfo settlementInfo)
    {
      // The cache is refreshed first because RefreshStyleTags and the mode-specific refreshes
      // below read from Cache, not from the arguments.
      this.Cache.Refresh(ref settlementInfo);
      this.RefreshContent(ref settlementInfo);
      this.RefreshStyleTags();
      this.liberateSettlementButton.UITransform.VisibleSelf = true;
      this.mergeTerritoriesButton.UITransform.VisibleSelf = false;
      this.empireWideParticipationToggle.State = false;
      this.empireWideParticipationToggle.UITransform.VisibleSelf = false;
    }

    /// <summary>
    /// Empire-wide mode. The toggle's state and interactivity come from RefreshEmpireWideState, and
    /// the liberate and merge buttons are hidden.
    /// </summary>
    public void Refresh(
      ref AdvancedSettlementInfo settlementInfo,
      ref EmpireWideConstructionInfo empireWideConstructionInfo,
      ConstructionFailureFlags empireWideConstructionFailureFlags)
    {
      this.Cache.Refresh(ref settlementInfo, ref empireWideConstructionInfo, empireWideConstructionFailureFlags);
      this.RefreshContent(ref settlementInfo);
      this.RefreshStyleTags();
      this.RefreshEmpireWideState();
      this.empireWideParticipationToggle.UITransform.VisibleSelf = true;
      this.mergeTerritoriesButton.UITransform.VisibleSelf = false;
      this.liberateSettlementButton.UITransform.VisibleSelf = false;
    }

    /// <summary>
    /// Attach/merge mode against another settlement. RefreshAttachTerritoryButton picks the
    /// button's action from the other settlement's status before the button is shown.
    /// </summary>
    public void Refresh(
      ref AdvancedSettlementInfo settlementInfo,
      ref SettlementInfo otherSettlement,
      ref MergeSettlementInfo mergeSettlementInfo)
    {
      this.Cache.Refresh(ref settlementInfo, ref otherSettlement, ref mergeSettlementInfo);
      this.RefreshContent(ref settlementInfo);
      this.RefreshStyleTags();
      this.RefreshAttachTerritoryButton();
      this.mergeTerritoriesButton.UITransform.VisibleSelf = true;
      this.empireWideParticipationToggle.State = false;
      this.empireWideParticipationToggle.UITransform.VisibleSelf = false;
      this.liberateSettlementButton.UITransform.VisibleSelf = false;
    }

    public void Reset()
    {
      this.advanced.Reset();
    }

    /// <summary>
    /// Child components are loaded before base.Load and before any handler is attached, so every
    /// subscribed control is ready when events start arriving.
    /// </summary>
    protected override void Load()
    {
      this.expandToggle.LoadIfNecessary();
      this.focusButton.LoadIfNecessary();
      this.productionModeTooltip.LoadIfNecessary();
      this.advanced.LoadIfNecessary();
      this.empireWideParticipationToggle.LoadIfNecessary();
      this.mergeTerritoriesButton.LoadIfNecessary();
      this.liberateSettlementButton.LoadIfNecessary();
      base.Load();
      this.styleTagsListeners.Reload();
      this.expandToggle.Switch += new System.Action<IUIToggle, bool>(this.ExpandToggle_Switch);
      this.focusButton.LeftClick += new System.Action<IUIButton>(this.FocusButton_LeftClick);
      this.empireWideParticipationToggle.Switch += new System.Action<IUIToggle, bool>(this.TickToggle_Switch);
      this.mergeTerritoriesButton.LeftClick += new System.Action<SettlementActionType>(this.AttachTerritoryButton_LeftClick);
      this.mergeTerritoriesButton.MouseEnter += new System.Action<SettlementActionType>(this.AttachTerritoryButton_MouseEnter);
      this.mergeTerritoriesButton.MouseLeave += new System.Action<SettlementActionType>(this.AttachTerritoryButton_MouseLeave);
      this.liberateSettlementButton.LeftClick += new System.Action<SettlementActionType>(this.LiberateSettlementButton_LeftClick);
      // Bound by reference to productionModeTooltipTarget, so later changes to that object show up
      // without rebinding.
      this.productionModeTooltip.Bind(TooltipUtils.TitleAndDescription, (object) this.productionModeTooltipTarget, (object) null);
    }

    /// <summary>
    /// Mirrors Load in reverse. Removing a newly built delegate works because delegates with the
    /// same target and method compare equal.
    /// </summary>
    protected override void Unload()
    {
      this.productionModeTooltip.Unbind(true);
      this.expandToggle.Switch -= new System.Action<IUIToggle, bool>(this.ExpandToggle_Switch);
      this.focusButton.LeftClick -= new System.Action<IUIButton>(this.FocusButton_LeftClick);
      this.empireWideParticipationToggle.Switch -= new System.Action<IUIToggle, bool>(this.TickToggle_Switch);
      this.mergeTerritoriesButton.LeftClick -= new System.Action<SettlementActionType>(this.AttachTerritoryButton_LeftClick);
      this.mergeTerritoriesButton.MouseEnter -= new System.Action<SettlementActionType>(this.AttachTerritoryButton_MouseEnter);
      this.mergeTerritoriesButton.MouseLeave -= new System.Action<SettlementActionType>(this.AttachTerritoryButton_MouseLeave);
      this.liberateSettlementButton.LeftClick -= new System.Action<SettlementActionType>(this.LiberateSettlementButton_LeftClick);
      this.styleTagsListeners.Unload();
      base.Unload();
    }

    /// <summary>
    /// Shared by all three Refresh overloads. It fills the labels from the live info rather than
    /// from the cache, then refreshes the liberate button, the production mode and the advanced
    /// panel.
    /// </summary>
    private void RefreshContent(ref AdvancedSettlementInfo settlementInfo)
    {
      this.capitalPicto.VisibleSelf = settlementInfo.IsCapital;
      this.title.Text = settlementInfo.EntityName.ToString();
      // Population is shown against its limit, for example 5 and 8 become a ratio such as 5/8, in
      // whatever form FormatRatio produces.
      this.popCountLabel.Text = FormatUtils.FormatRatio(settlementInfo.Population, settlementInfo.PopulationLimit);
      this.fortificationLabel.Text = settlementInfo.Fortification.Format();
      this.extensionsCountLabel.Text = settlementInfo.ExtensionDistrictsCount.ToString();
      this.RefreshLiberateSettlementButton(ref settlementInfo);
      this.RefreshProductionMode(ref settlementInfo);
      this.advanced.Refresh(ref settlementInfo);
    }

    private void RefreshLiberateSettlementButton(ref AdvancedSettlementInfo settlementInfo)
    {
      this.liberateSettlementButton.SetFailures<FailureFlags>(settlementInfo.LiberateSettlementInfo.FailureFlags);
      // The button is clickable only when liberation is valid and no liberation order is still
      // pending.
      this.liberateSettlementButton.SetInteractive(settlementInfo.LiberateSettlementInfo.IsValid && this.liberateOrderTicket == null);
    }

    private void RefreshProductionMode(ref AdvancedSettlementInfo settlementInfo)
    {
      // Only the Capital, Production and Science bits are kept. A combination such as
      // Capital|Production is looked up as that combined enum value, and if none of the three bits
      // is set the group is hidden.
      CityFlags cityFlags = settlementInfo.CityFlags & (CityFlags.Capital | CityFlags.Production | CityFlags.Science);
      bool hasProductionMode = cityFlags != 0;
      this.productionModeGroup.VisibleSelf = hasProductionMode;
      if (!hasProductionMode)
        return;
      UIMapper enumUiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((Enum) cityFlags);
      // With no mapper for that flag value, the group falls back to white, no picture and
      // error-styled text that names the missing mapper, so the gap is visible in the UI.
      if ((UnityEngine.Object) enumUiMapper != (UnityEngine.Object) null)
      {
        this.productionModeColorer.SetColor((Vector4) enumUiMapper.Color);
        this.productionModePicto.Texture = enumUiMapper.GetImage(Helpers.DataUtils.ImageSize.Picto);
        this.productionModeTooltipTarget.Title = enumUiMapper.Title;
        this.productionModeTooltipTarget.Description = enumUiMapper.Description;
      }
      else
      {
        this.productionModeColorer.SetColor((Vector4) UnityEngine.Color.white);
        this.productionModePicto.Texture = UITexture.None;
        this.productionModeTooltipTarget.Title = TextUtils.ErrorText(cityFlags.ToString());
        this.productionModeTooltipTarget.Description = TextUtils.ErrorText(string.Format("Missing UIMapper 'CityFlags{0}'", (object) cityFlags));
      }
    }

    /// <summary>
    /// The tags are cleared, the participant tag is added only when participating, and the set is
    /// then applied once.
    /// </summary>
    private void RefreshStyleTags()
    {
      this.styleTagsListeners.ClearTags(false, false);
      if (this.Cache.IsParticipatingToEmpireWide)
        this.styleTagsListeners.AddTag(AllSettlementsWindow_SettlementItem.EmpireWideParticipantTag, false, false);
      this.styleTagsListeners.ApplyTags(false);
    }

    /// <summary>
    /// While an order is pending, only interactivity is changed and the toggle state is left as the
    /// user set it. Otherwise the toggle can be used to leave when already participating, or to
    /// join only when there are no failure flags.
    /// </summary>
    private void RefreshEmpireWideState()
    {
      if (this.empireWideOrderTicket != null)
      {
        this.empireWideParticipationToggle.UITransform.InteractiveSelf = false;
      }
      else
      {
        this.empireWideParticipationToggle.UITransform.InteractiveSelf = this.Cache.IsParticipatingToEmpireWide || this.Cache.EmpireWideParticipationFailureFlags == ConstructionFailureFlags.None;
        this.empireWideParticipationToggle.State = this.Cache.IsParticipatingToEmpireWide;
        // The tooltip text is built in the shared GameUtils.StringBuilder, so it is cleared first
        // and its result is copied out with ToString before anything else reuses it.
        GameUtils.StringBuilder.Clear();
        if (this.Cache.IsParticipatingToEmpireWide)
        {
          GameUtils.StringBuilder.Append(TextUtils.Localize("%AllSettlementsWindowItemEmpireWideToggleOnDescription", false));
        }
        else
        {
          GameUtils.StringBuilder.Append(TextUtils.Localize("%AllSettlementsWindowItemEmpireWideToggleOffDescription", false));
          if (this.Cache.EmpireWideParticipationFailureFlags != ConstructionFailureFlags.None)
          {
            GameUtils.StringBuilder.AppendLine();
            // Failure reasons are listed on a new line after the 'off' description, only when
            // joining is blocked.
            FailureUtils.GenerateFailures<ConstructionFailureFlags>(this.Cache.EmpireWideParticipationFailureFlags).Translate(GameUtils.StringBuilder, true);
          }
        }
        this.empireWideParticipationToggleTooltip.Message = GameUtils.StringBuilder.ToString();
      }
    }

    /// <summary>
    /// Chooses the action from the other selected settlement's status. Camp, Outpost, Abandoned and
    /// SafeTradeCampAsset give AttachSettlement. City gives MergeSettlements when this row is also
    /// a City, otherwise AttachSettlement. Any other status leaves None.
    /// </summary>
    private void RefreshAttachTerritoryButton()
    {
      SettlementActionType settlementActionType = SettlementActionType.None;
      // The cost is shown as gold when the current empire has the BuiltByEmpire flag, and as
      // culture otherwise.
      bool paysInGold = (GameUtils.GetCurrentEmpireInfo().MiscFlags & EmpireMiscFlags.BuiltByEmpire) != 0;
      switch (this.Cache.AttachSelectionSettlementStatus)
      {
        case SettlementStatuses.Camp:
        case SettlementStatuses.Outpost:
        case SettlementStatuses.Abandoned:
        case SettlementStatuses.SafeTradeCampAsset:
          settlementActionType = SettlementActionType.AttachSettlement;
          break;
        case SettlementStatuses.City:
          settlementActionType = this.Cache.SettlementStatus != SettlementStatuses.City ? SettlementActionType.AttachSettlement : SettlementActionType.MergeSettlements;
          break;
      }
      // The button is rebound only when the action changes, so repeated refreshes in the same mode
      // keep the existing binding.
      if (settlementActionType != this.mergeTerritoriesButton.ActionType)
      {
        this.mergeTerritoriesButton.Unbind();
        this.mergeTerritoriesButton.Bind(settlementActionType, TooltipUtils.ActionControlsWithCosts, FailureFlags.None, ActionItemTooltipAutoFill.All);
      }
      // Interactive only with no attach failures and no attach order in flight.
      this.mergeTerritoriesButton.SetInteractive(this.Cache.AttachFailureFlags == FailureFlags.None && this.attachOrderTicket == null);
      IFailureWorker<FailureFlags> byHandle = this.mergeTerritoriesButton.GenerateFailures(this.Cache.AttachFailureFlags);
      if (paysInGold)
        byHandle.AppendParam(FailureFlags.GoldCost, FormatUtils.FormatMoneyCost(this.Cache.AttachCost, true));
      else
        byHandle.AppendParam(FailureFlags.CultureCost, FormatUtils.FormatCultureCost(this.Cache.AttachCost, true));
      this.mergeTerritoriesButton.SetFailures((IFailureWorker) byHandle);
      // Exactly one of the two cost fields gets AttachCost and the other is zero. For example,
      // with gold payment and a cost of 40, MoneyInstantCost is 40 and CultureInstantCost is 0.
      this.mergeTerritoriesButton.TooltipTarget.MoneyInstantCost = paysInGold ? this.Cache.AttachCost : FixedPoint.Zero;
      this.mergeTerritoriesButton.TooltipTarget.CultureInstantCost = paysInGold ? FixedPoint.Zero : this.Cache.AttachCost;
      this.mergeTerritoriesButton.TooltipTarget.CanAffordCultureCost = !paysInGold && (this.Cache.AttachFailureFlags & FailureFlags.CultureCost) == FailureFlags.None;
    }

    private void ExpandToggle_Switch(IUIToggle source, bool state)
    {
      // The toggle state is passed straight to the advanced panel; the second argument is false
      // here, whereas Bind hides it with true.
      this.advanced.UpdateVisibility(state, false);
    }

    private void FocusButton_LeftClick(IUIButton source)
    {
      Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(new WorldPosition(this.Cache.TileIndex));
    }

    /// <summary>
    /// The toggle is locked before posting so the user cannot queue a second order. Switching on
    /// posts a participation order and switching off removes constructions named by
    /// EmpireWideParticipationName.
    /// </summary>
    private void TickToggle_Switch(IUIToggle source, bool state)
    {
      this.empireWideParticipationToggle.UITransform.InteractiveSelf = false;
      Order order;
      if (state)
        order = (Order) new OrderParticipateToEmpireWideConstruction()
        {
          SettlementGUID = this.Cache.SettlementGuid,
          ConstructibleName = this.Cache.EmpireWideParticipationName
        };
      else
        order = (Order) new OrderRemoveConstructionsByName()
        {
          SettlementGUID = this.Cache.SettlementGuid,
          ConstructibleName = this.Cache.EmpireWideParticipationName
        };
      this.empireWideOrderTicket = SandboxManager.PostAndTrackOrder(order);
      this.empireWideOrderTicket.UponCompletion(new System.Action(this.Order_UponCompletion)).UponCancel(new System.Action(this.Order_UponCancel)).UponException(new System.Action<Exception>(this.Order_UponException));
    }

    /// <summary>
    /// The result is read before the ticket is cleared. On acceptance nothing is redrawn, so the
    /// toggle stays locked until the caller's next empire-wide Refresh. On rejection the state is
    /// refreshed, which puts the toggle back to the cached participation.
    /// </summary>
    private void Order_UponCompletion()
    {
      bool wasAccepted = this.empireWideOrderTicket.Result == PostOrderResponse.Accepted;
      this.empireWideOrderTicket = (PostOrderTicket) null;
      if (wasAccepted)
        return;
      this.RefreshEmpireWideState();
    }

    /// <summary>
    /// A cancel clears the ticket and redraws from the cache, which restores the toggle's earlier
    /// state.
    /// </summary>
    private void Order_UponCancel()
    {
      this.empireWideOrderTicket = (PostOrderTicket) null;
      this.RefreshEmpireWideState();
    }

    /// <summary>
    /// The exception is logged, then handled like a cancel so the toggle is unlocked.
    /// </summary>
    private void Order_UponException(Exception exception)
    {
      Diagnostics.LogException(exception);
      this.empireWideOrderTicket = (PostOrderTicket) null;
      this.RefreshEmpireWideState();
    }

    /// <summary>
    /// For an attach, the City side is whichever settlement is a City. For example, if this row is
    /// an Outpost and the selection is a City, the row is sent as the camp and the selection as the
    /// city. A merge always sends this row's city into the selected one.
    /// </summary>
    private void AttachTerritoryButton_LeftClick(SettlementActionType action)
    {
      Order order = (Order) null;
      switch (action)
      {
        case SettlementActionType.AttachSettlement:
          bool isSelectionCity = this.Cache.AttachSelectionSettlementStatus == SettlementStatuses.City;
          order = (Order) new OrderAttachTerritoryToCity()
          {
            CampSettlementGUID = isSelectionCity ? this.Cache.SettlementGuid : this.Cache.AttachSelectionSettlementGuid,
            CitySettlementGUID = isSelectionCity ? this.Cache.AttachSelectionSettlementGuid : this.Cache.SettlementGuid
          };
          break;
        case SettlementActionType.MergeSettlements:
          order = (Order) new OrderMergeCityIntoCity()
          {
            CityToMergeGUID = this.Cache.SettlementGuid,
            CityGUID = this.Cache.AttachSelectionSettlementGuid
          };
          break;
      }
      this.attachOrderTicket = SandboxManager.PostAndTrackOrder(order);
      // The button is locked right after posting. Later refreshes keep it locked because
      // attachOrderTicket is non-null.
      this.mergeTerritoriesButton.SetInteractive(false);
      this.attachOrderTicket.UponCompletion(new System.Action(this.AttachOrderTicket_UponCompletion)).UponCancel(new System.Action(this.AttachOrderTicket_UponCancel)).UponException(new System.Action<Exception>(this.AttachOrderTicket_UponException));
    }

    /// <summary>
    /// While the pointer is over the merge button, the frontiers controller shows a preview of this
    /// settlement being attached.
    /// </summary>
    private void AttachTerritoryButton_MouseEnter(SettlementActionType source)
    {
      Cyrotor.Mercury.Presentation.Presentation.PresentationFrontiersController.StartHighlightAttachSettlementPreview(this.Cache.SettlementGuid);
    }

    private void AttachTerritoryButton_MouseLeave(SettlementActionType source)
    {
      Cyrotor.Mercury.Presentation.Presentation.PresentationFrontiersController.StopHighlightAttachSettlementPreview();
    }

    /// <summary>
    /// On acceptance the cursor moves to the settlement that stays: the selection when it is a
    /// City, otherwise this row.
    /// </summary>
    private void AttachOrderTicket_UponCompletion()
    {
      if (this.attachOrderTicket.Result == PostOrderResponse.Accepted)
      {
        SimulationEntityGUID entityGuid = this.Cache.AttachSelectionSettlementStatus == SettlementStatuses.City ? this.Cache.AttachSelectionSettlementGuid : this.Cache.SettlementGuid;
        // An invalid GUID, such as the zero value set by ClearAttachTerritoryInfo, logs a warning
        // instead of changing the cursor.
        if (entityGuid.IsValid)
          Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSettlementCursor(entityGuid);
        else
          Diagnostics.LogWarning("Settlement GUID is invalid. Settlement cannot be selected.");
      }
      this.attachOrderTicket = (PostOrderTicket) null;
    }

    private void AttachOrderTicket_UponCancel() => this.attachOrderTicket = (PostOrderTicket) null;

    private void AttachOrderTicket_UponException(Exception e)
    {
      Diagnostics.LogException(e);
      this.attachOrderTicket = (PostOrderTicket) null;
    }

    /// <summary>
    /// Focuses the camera on the settlement and then asks for confirmation; the order itself is
    /// only posted from the Yes callback.
    /// </summary>
    private void LiberateSettlementButton_LeftClick(SettlementActionType action)
    {
      Cyrotor.Mercury.Presentation.Presentation.PresentationCameraController.FocusCameraAt(new WorldPosition(this.Cache.TileIndex));
      bool isCity = this.Cache.SettlementStatus == SettlementStatuses.City;
      // Translate gets English fallback text built from the settlement name shown in the title
      // label.
      string modalTitle = TextUtils.StartLocalize("%ModalConfirmLiberateSettlementTitle").AddParam(this.title.Text, false).Translate("Liberate " + this.title.Text);
      GameUtils.StringBuilder.Clear();
      // Any liberation warnings are translated into the shared builder first, so they are placed
      // ahead of the question in the description.
      if (this.Cache.LiberateActionWarning != SettlementActionWarning.None)
      {
        FailureUtils.GenerateFailures<SettlementActionWarning>(this.Cache.LiberateActionWarning).Translate(GameUtils.StringBuilder, false);
        GameUtils.StringBuilder.AppendLine();
      }
      string modalDescription = TextUtils.StartLocalize(isCity ? "%ModalConfirmLiberateCityDescription" : "%ModalConfirmLiberateOutpostDescription").AddParam(GameUtils.StringBuilder.ToString(), false).Translate("You will lose control over this " + (isCity ? "City" : "Outpost") + ". " + GameUtils.StringBuilder.ToString() + "Are you sure?");
      MessageModalWindow.ShowMessage(new MessageModalWindow.Message()
      {
        Title = modalTitle,
        Description = modalDescription,
        Buttons = new MessageBoxButton.Data[2]
        {
          new MessageBoxButton.Data(MessageBox.Choice.No, (Func<bool>) null, true),
          new MessageBoxButton.Data(MessageBox.Choice.Yes, new Func<bool>(this.MessageModalWindow_AcceptLiberateSettlement), false)
        }
      });
    }

    /// <summary>
    /// Runs when Yes is chosen. The button is locked, the liberation order is posted and tracked,
    /// and true is returned to the modal window.
    /// </summary>
    private bool MessageModalWindow_AcceptLiberateSettlement()
    {
      this.liberateSettlementButton.SetInteractive(false);
      Order order = (Order) new OrderLiberateSettlement()
      {
        SettlementGUID = this.Cache.SettlementGuid
      };
      this.liberateOrderTicket = SandboxManager.PostAndTrackOrder(order);
      this.liberateOrderTicket.UponCompletion(new System.Action(this.LiberateOrderTicket_UponCompletion)).UponCancel(new System.Action(this.LiberateOrderTicket_UponCancel)).UponException(new System.Action<Exception>(this.LiberateOrderTicket_UponException));
      return true;
    }

    /// <summary>
    /// On acceptance the cursor moves to this settlement. The ticket is cleared in every outcome so
    /// the button can become interactive again on refresh.
    /// </summary>
    private void LiberateOrderTicket_UponCompletion()
    {
      if (this.liberateOrderTicket.Result == PostOrderResponse.Accepted)
        Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSettlementCursor(this.Cache.SettlementGuid);
      this.liberateOrderTicket = (PostOrderTicket) null;
    }

    private void LiberateOrderTicket_UponCancel() => this.liberateOrderTicket = (PostOrderTicket) null;

    private void LiberateOrderTicket_UponException(Exception e)
    {
      Diagnostics.LogException(e);
      this.liberateOrderTicket = (PostOrderTicket) null;
    }

    /// <summary>
    /// A per-row snapshot. The identity fields are readonly and fixed when it is built, the
    /// remaining fields are replaced by the Refresh overloads, and the empire-wide and attach
    /// groups are only meaningful in their own mode.
    /// </summary>
    public struct DataCache
    {
      public readonly SimulationEntityGUID SettlementGuid;
      public readonly int TileIndex;
      public readonly int FoundationTurn;
      public SettlementStatuses SettlementStatus;
      public FixedPoint GrowthNet;
      public FixedPoint ProductionNet;
      public FixedPoint MoneyNet;
      public FixedPoint ScienceNet;
      public int Population;
      public int ExtensionDistrictsCount;
      public FixedPoint Fortification;
      public SettlementActionWarning LiberateActionWarning;
      public StaticString EmpireWideConstructionName;
      public StaticString EmpireWideParticipationName;
      public bool IsParticipatingToEmpireWide;
      public ConstructionFailureFlags EmpireWideParticipationFailureFlags;
      public SimulationEntityGUID AttachSelectionSettlementGuid;
      public SettlementStatuses AttachSelectionSettlementStatus;
      public FailureFlags AttachFailureFlags;
      public FixedPoint AttachCost;

      /// <summary>
      /// Takes the identity and status from the info and zeroes every other field. The values and
      /// mode data are filled in by the first Refresh.
      /// </summary>
      public DataCache(ref AdvancedSettlementInfo settlementInfo)
      {
        this.SettlementGuid = (SimulationEntityGUID) settlementInfo.SimulationEntityGUID;
        this.TileIndex = settlementInfo.TileIndex;
        this.FoundationTurn = settlementInfo.FoundationTurn;
        this.SettlementStatus = settlementInfo.SettlementStatus;
        this.GrowthNet = FixedPoint.Zero;
        this.ProductionNet = FixedPoint.Zero;
        this.MoneyNet = FixedPoint.Zero;
        this.ScienceNet = FixedPoint.Zero;
        this.Population = 0;
        this.ExtensionDistrictsCount = 0;
        this.Fortification = FixedPoint.Zero;
        this.LiberateActionWarning = SettlementActionWarning.None;
        this.EmpireWideConstructionName = StaticString.Empty;
        this.EmpireWideParticipationName = StaticString.Empty;
        this.IsParticipatingToEmpireWide = false;
        this.EmpireWideParticipationFailureFlags = ConstructionFailureFlags.None;
        this.AttachSelectionSettlementGuid = SimulationEntityGUID.Zero;
        this.AttachSelectionSettlementStatus = SettlementStatuses.None;
        this.AttachFailureFlags = FailureFlags.None;
        this.AttachCost = FixedPoint.Zero;
      }

      /// <summary>
      /// Clears both mode groups so data from an earlier mode cannot steer the toggle or merge
      /// button.
      /// </summary>
      public void Refresh(ref AdvancedSettlementInfo settlementInfo)
      {
        this.RefreshSettlementInfo(ref settlementInfo);
        this.ClearAttachTerritoryInfo();
        this.ClearEmpireWideInfo();
      }

      public void Refresh(
        ref AdvancedSettlementInfo settlementInfo,
        ref EmpireWideConstructionInfo empireWideInfo,
        ConstructionFailureFlags empireWideConstructionFailureFlags)
      {
        this.RefreshSettlementInfo(ref settlementInfo);
        this.ClearAttachTerritoryInfo();
        // A null Definition gives empty names instead of throwing.
        this.EmpireWideConstructionName = empireWideInfo.Definition?.Name ?? StaticString.Empty;
        this.EmpireWideParticipationName = empireWideInfo.Definition?.ParticipationDefinitionName ?? StaticString.Empty;
        this.IsParticipatingToEmpireWide = false;
        // Each index points into the snapshot's settlement data array. The loop stops at the first
        // entry whose GUID matches this settlement, and a null index list counts as zero entries,
        // which means not participating.
        int participationCount = empireWideInfo.SettlementParticipationIndices?.Count ?? 0;
        for (int index = 0; index < participationCount; ++index)
        {
          int participationIndex = empireWideInfo.SettlementParticipationIndices[index];
          if ((SimulationEntityGUID) Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[participationIndex].SimulationEntityGUID == this.SettlementGuid)
          {
            this.IsParticipatingToEmpireWide = true;
            break;
          }
        }
        this.EmpireWideParticipationFailureFlags = empireWideConstructionFailureFlags;
      }

      public void Refresh(
        ref AdvancedSettlementInfo settlementInfo,
        ref SettlementInfo otherSettlementInfo,
        ref MergeSettlementInfo mergeSettlementInfo)
      {
        // Attach mode clears the empire-wide fields and stores the other settlement's GUID and
        // status together with the merge failures and cost.
        this.RefreshSettlementInfo(ref settlementInfo);
        this.ClearEmpireWideInfo();
        this.AttachSelectionSettlementGuid = (SimulationEntityGUID) otherSettlementInfo.SimulationEntityGUID;
        this.AttachSelectionSettlementStatus = otherSettlementInfo.SettlementStatus;
        this.AttachFailureFlags = mergeSettlementInfo.FailureFlags;
        this.AttachCost = mergeSettlementInfo.Cost;
      }

      /// <summary>
      /// Copies only the changing values. The readonly identity fields keep the values set at
      /// construction.
      /// </summary>
      private void RefreshSettlementInfo(ref AdvancedSettlementInfo settlementInfo)
      {
        this.SettlementStatus = settlementInfo.SettlementStatus;
        this.GrowthNet = settlementInfo.GrowthNet;
        this.ProductionNet = settlementInfo.ProductionNet;
        this.MoneyNet = settlementInfo.MoneyNet;
        this.ScienceNet = settlementInfo.ScienceNet;
        this.Population = settlementInfo.Population;
        this.ExtensionDistrictsCount = settlementInfo.ExtensionDistrictsCount;
        this.LiberateActionWarning = settlementInfo.LiberateSettlementInfo.SettlementActionWarning;
      }

      private void ClearEmpireWideInfo()
      {
        this.EmpireWideConstructionName = StaticString.Empty;
        this.EmpireWideParticipationName = StaticString.Empty;
        this.IsParticipatingToEmpireWide = false;
        this.EmpireWideParticipationFailureFlags = ConstructionFailureFlags.None;
      }

      private void ClearAttachTerritoryInfo()
      {
        this.AttachSelectionSettlementGuid = SimulationEntityGUID.Zero;
        this.AttachSelectionSettlementStatus = SettlementStatuses.None;
        this.AttachFailureFlags = FailureFlags.None;
        this.AttachCost = FixedPoint.Zero;
      }
    }
  }
}
