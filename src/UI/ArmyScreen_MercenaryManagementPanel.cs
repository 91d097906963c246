/*
 * Shows, for the army under the army cursor, the minor faction it belongs to (or is lent from when
 * it is a mercenary), that faction's patronage level toward the local empire, its lifetime status,
 * and a link to its spawn point or first settlement, plus two action buttons for renting the army
 * and giving it a camp. PostLoad wires the buttons and tooltips to handlers and to tooltip target
 * objects that live as long as the panel, and PreUnload removes that wiring. Each Refresh reads
 * the army cursor, game and patronage snapshots and updates every section in a fixed order. A rent
 * click posts an order and keeps its ticket until completion, cancel or exception, and the zoom
 * button reuses the tile index cached by the last refresh.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Tooltips;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class ArmyScreen_MercenaryManagementPanel : UIPanel
  {
    [Header("Minor Faction Name")]
    [SerializeField]
    private UILabel minorFactionNameLabel;
    [SerializeField]
    private UIAbstractImage minorFactionNameBackground;
    [SerializeField]
    private UITooltip minorFactionNameTooltip;
    [Header("Patronage Level")]
    [SerializeField]
    private UILabel patronageLevelLabel;
    [SerializeField]
    private UITooltip patronageLevelTooltip;
    [Header("Lifetime")]
    [SerializeField]
    private UILabel minorFactionLifetimeLabel;
    [SerializeField]
    private UITooltip minorFactionLifetimeTooltip;
    [Header("Actions")]
    [SerializeField]
    private ArmyActionItem_Button rentArmyButton;
    [SerializeField]
    private ArmyActionItem_Button giveCampButton;
    [Header("Spawn Point or Settlement")]
    [SerializeField]
    private UITransform spawnPointOrSettlementTransform;
    [SerializeField]
    private UILabel spawnPointOrSettlementNameLabel;
    [SerializeField]
    private UIButton zoomToSpawnPointOrSettlementButton;
    /// <summary>
    /// Flag sets handed to the buttons' Bind calls in PostLoad. The rent button gets
    /// RentArmyIgnoredFlags with the default hiding set, and the give-camp button gets
    /// GiveCampIgnoredFlags with the wider GiveCampHidingFlags, which adds the garrisoned, rented
    /// and attack-mode flags to the default.
    /// </summary>
    private static readonly ArmyActionFailureFlags DefaultHidingFailureFlags = (ArmyActionFailureFlags) ArmyActionFailureFlags_Part1.IsNotValidToClient;
    private static readonly ArmyActionFailureFlags RentArmyIgnoredFlags = (ArmyActionFailureFlags) (ArmyActionFailureFlags_Part1.ArmyAlreadyRented | ArmyActionFailureFlags_Part1.IsInAttackMode);
    private static readonly ArmyActionFailureFlags GiveCampIgnoredFlags = (ArmyActionFailureFlags) ArmyActionFailureFlags_Part1.ArmyAlreadyRented;
    private static readonly ArmyActionFailureFlags GiveCampHidingFlags = ArmyScreen_MercenaryManagementPanel.DefaultHidingFailureFlags | ArmyActionFailureFlags_Part1.IsGarrisoned | ArmyActionFailureFlags_Part1.IsGarrisonedInLoyalty | ArmyActionFailureFlags_Part1.IsRented | ArmyActionFailureFlags_Part1.IsInAttackMode;
    /// <summary>
    /// Non-null while a rent order is in flight. RefreshRentMercenaryAction keeps the rent button
    /// non-interactive while it is set, and each of the three order callbacks clears it.
    /// </summary>
    private PostOrderTicket rentArmyTicket;
    /// <summary>
    /// Tile of the spawn point or settlement shown in the location row; -1 means no location. It is
    /// written by RefreshSpawnPointOrCityName, reset on hide and checked by the zoom handler.
    /// </summary>
    private int spawnPointOrSettlementTileIndex = -1;
    /// <summary>
    /// Created once and mutated on every refresh. PostLoad binds each tooltip to the same instance
    /// passed twice, so later changes reach the tooltip without rebinding.
    /// </summary>
    [NonSerialized]
    private TitleAndDescription minorFactionNameTooltipTarget = new TitleAndDescription();
    [NonSerialized]
    private MinorFactionPatronageLevelTooltipTarget patronageLevelTooltipTarget = new MinorFactionPatronageLevelTooltipTarget();
    [NonSerialized]
    private TitleAndDescription minorFactionLifetimeTooltipTarget = new TitleAndDescription();

    /// <summary>
    /// Must be paired with PreUnload, which removes every handler and binding added here. Only the
    /// rent button is bound with the cost-aware tooltip controls.
    /// </summary>
    public void PostLoad()
    {
      this.rentArmyButton.Bind(ArmyActionType.RentArmy, TooltipUtils.ActionControlsWithCosts, ActionItemTooltipAutoFill.All, ArmyScreen_MercenaryManagementPanel.RentArmyIgnoredFlags, ArmyScreen_MercenaryManagementPanel.DefaultHidingFailureFlags);
      this.rentArmyButton.LeftClick += new Action(this.RentArmyButton_LeftClick);
      this.giveCampButton.Bind(ArmyActionType.TribesMigration, ActionItemTooltipAutoFill.All, ArmyScreen_MercenaryManagementPanel.GiveCampIgnoredFlags, ArmyScreen_MercenaryManagementPanel.GiveCampHidingFlags);
      this.giveCampButton.LeftClick += new Action(this.GiveCampButton_LeftClick);
      this.zoomToSpawnPointOrSettlementButton.LeftClick += new Action<IUIButton>(this.ZoomToSpawnPointOrSettlementButton_LeftClick);
      this.minorFactionNameTooltip.Bind(TooltipUtils.TitleAndDescription, this.minorFactionNameTooltipTarget, this.minorFactionNameTooltipTarget);
      this.minorFactionLifetimeTooltip.Bind(TooltipUtils.TitleAndDescription, this.minorFactionLifetimeTooltipTarget, this.minorFactionLifetimeTooltipTarget);
      this.patronageLevelTooltip.Bind(TooltipUtils.MinorFactionRelationLevel, this.patronageLevelTooltipTarget, this.patronageLevelTooltipTarget);
    }

    /// <summary>
    /// Removing with new delegate instances works because delegates compare equal by target and
    /// method, so these detach exactly the handlers PostLoad attached.
    /// </summary>
    public void PreUnload()
    {
      this.rentArmyButton.LeftClick -= new Action(this.RentArmyButton_LeftClick);
      this.rentArmyButton.Unbind();
      this.giveCampButton.LeftClick -= new Action(this.GiveCampButton_LeftClick);
      this.giveCampButton.Unbind();
      this.zoomToSpawnPointOrSettlementButton.LeftClick -= new Action<IUIButton>(this.ZoomToSpawnPointOrSettlementButton_LeftClick);
      this.minorFactionNameTooltip.Unbind(true);
      this.minorFactionLifetimeTooltip.Unbind(true);
      this.patronageLevelTooltip.Unbind(true);
    }

    /// <summary>
    /// The tutorial window is refreshed once the panel has finished showing, so it can react to the
    /// newly visible controls.
    /// </summary>
    protected override void OnEndShow(bool instant)
    {
      base.OnEndShow(instant);
      Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow(false);
    }

    /// <summary>
    /// Clears the cached tile so a zoom request after hiding logs an error instead of moving the
    /// camera to a location from an older refresh.
    /// </summary>
    protected override void OnEndHide(bool instant)
    {
      this.spawnPointOrSettlementTileIndex = -1;
      base.OnEndHide(instant);
    }

    /// <summary>
    /// The minor faction is resolved once from the cursor and passed by reference to the three
    /// sections that need it. The location refresh must run before any zoom click, because it sets
    /// the tile the zoom handler reads.
    /// </summary>
    protected override void Refresh()
    {
      base.Refresh();
      ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
      // Taken by reference into the snapshot's empire array, so the sections read the live entry
      // rather than a copy.
      ref EmpireInfo minorFactionEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[this.GetMinorFactionEmpireIndex(presentationData)];
      this.RefreshMinorFactionName(ref minorFactionEmpireInfo);
      this.RefreshPatronageLevel();
      this.RefreshMinorFactionLifetime(ref minorFactionEmpireInfo);
      this.RefreshSpawnPointOrCityName(ref minorFactionEmpireInfo);
      this.RefreshRentMercenaryAction();
      this.RefreshGiveCampAction();
      Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow(false);
    }

    private void RefreshMinorFactionName(ref EmpireInfo minorEmpireInfo)
    {
      this.minorFactionNameLabel.Text = GameUtils.GetEmpireName((int) minorEmpireInfo.EmpireIndex);
      this.minorFactionNameBackground.Color = minorEmpireInfo.PrimaryColor;
      // A faction definition whose type is None takes its tooltip text from the MinorCrisis enum
      // mapper instead of a per-faction mapper. When a mapper is missing, each text falls back to
      // a visible error string, so the title and description are never null.
      if (GameUtils.GetFactionDefinition((int) minorEmpireInfo.EmpireIndex).FactionType == FactionTypes.None)
      {
        UIMapper enumUiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper((Enum) FactionTypes.MinorCrisis);
        this.minorFactionNameTooltipTarget.Title = string.Concat(enumUiMapper?.Title ?? TextUtils.ErrorText("Missing UIMapper"));
        this.minorFactionNameTooltipTarget.Description = string.Concat(enumUiMapper?.Description ?? TextUtils.ErrorText("Missing UIMapper for Independent people FactionType: 'MinorCrisis'"));
        this.minorFactionNameTooltipTarget.DebugInfo = string.Format("Independent people definition name: '{0}'", (object) minorEmpireInfo.CurrentFactionDefinitionName);
      }
      else
      {
        // Any other faction type takes its title and description from the FactionUIMapper
        // registered under its current definition name.
        FactionUIMapper uiMapper = DataUtils.GetUIMapper<FactionUIMapper>(minorEmpireInfo.CurrentFactionDefinitionName);
        this.minorFactionNameTooltipTarget.Title = string.Concat(uiMapper?.Title ?? TextUtils.ErrorText("Missing UIMapper"));
        this.minorFactionNameTooltipTarget.Description = string.Concat(uiMapper?.Description ?? TextUtils.ErrorText(string.Format("Missing UIMapper for Independent people FactionDefinition: '{0}'", (object) minorEmpireInfo.CurrentFactionDefinitionName)));
        this.minorFactionNameTooltipTarget.DebugInfo = string.Format("Independent people definition name: '{0}'", (object) minorEmpireInfo.CurrentFactionDefinitionName);
      }
    }

    private void RefreshPatronageLevel()
    {
      MinorPatronageSnapshot.Data presentationData = Snapshots.MinorPatronageSnapshot.PresentationData;
      // With no patronage definition the label is hidden and the method returns early, leaving the
      // tooltip target holding the values from the previous refresh.
      bool hasPatronage = !StaticString.IsNullOrEmpty(presentationData.PatronageDefinition);
      this.patronageLevelLabel.UITransform.VisibleSelf = hasPatronage;
      if (!hasPatronage)
        return;
      PatronageDefinition definition = GameUtils.GetDefinition<PatronageDefinition>(presentationData.PatronageDefinition);
      // The gauge level is read for the local empire's index and used directly as an index into
      // OrderedPatronageLevels, so it must fall within that array's range. For example, a gauge
      // level of 2 selects the third ordered level.
      int index = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
      int gaugeLevel = presentationData.RelationWithMajors[index].GaugeLevel;
      ref MinorPatronageGaugeLevel patronageLevel = ref definition.OrderedPatronageLevels[gaugeLevel];
      UIMapper uiMapper = DataUtils.GetUIMapper(patronageLevel.Descriptor.ElementName);
      UILabel patronageLevelLabel = this.patronageLevelLabel;
      // Without a mapper title, the descriptor's element name is shown wrapped as error text.
      string levelTitle = uiMapper != null ? uiMapper.Title : (string) null;
      if (levelTitle == null)
        levelTitle = TextUtils.ErrorText(patronageLevel.Descriptor.ElementName.ToString());
      patronageLevelLabel.Text = levelTitle;
      // The tooltip title is copied from the label, so both always show the same text.
      this.patronageLevelTooltipTarget.Title = this.patronageLevelLabel.Text;
      this.patronageLevelTooltipTarget.MinorPatronageGaugeLevel = patronageLevel;
      this.patronageLevelTooltipTarget.RankedMajorEmpirePatrons = presentationData.RankedMajorEmpirePatron;
      this.patronageLevelTooltipTarget.PatronageRelationWithMajors = presentationData.RelationWithMajors;
    }

    private void RefreshMinorFactionLifetime(ref EmpireInfo minorEmpireInfo)
    {
      // The lifetime row is driven entirely by the faction's MinorFactionStatus enum value: its
      // mapper supplies the label and tooltip, and the raw value goes into the debug info.
      UIMapper enumUiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper((Enum) minorEmpireInfo.MinorFactionStatus);
      this.minorFactionLifetimeLabel.Text = string.Concat(enumUiMapper?.Title ?? TextUtils.ErrorText("Missing UIMapper"));
      this.minorFactionLifetimeTooltipTarget.Title = this.minorFactionLifetimeLabel.Text;
      this.minorFactionLifetimeTooltipTarget.Description = string.Concat(enumUiMapper?.Description ?? TextUtils.ErrorText(string.Format("Missing UIMapper for MinorFactionStatus: '{0}'", (object) minorEmpireInfo.MinorFactionStatus)));
      this.minorFactionLifetimeTooltipTarget.DebugInfo = string.Format("MinorFactionStatus: '{0}'", (object) minorEmpireInfo.MinorFactionStatus);
    }

    private void RefreshSpawnPointOrCityName(ref EmpireInfo minorEmpireInfo)
    {
      // Reset first so that if neither lookup succeeds the index stays -1 and the row is hidden
      // below.
      this.spawnPointOrSettlementTileIndex = -1;
      string locationName = string.Empty;
      ref LocalEmpireInfo presentationData = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo;
      // A spawn point allocated to this minor empire in the local empire's data takes priority.
      // Only when none exists (index below 0) is the faction's first settlement used.
      int spawnPointInfoIndex = presentationData.GetAllocatedSpawnPointInfoIndex((int) minorEmpireInfo.EmpireIndex);
      if (spawnPointInfoIndex >= 0)
      {
        ref SpawnPointInfo spawnPointInfo = ref presentationData.SpawnPointInfo.Data[spawnPointInfoIndex];
        UIMapper uiMapper = DataUtils.GetUIMapper(spawnPointInfo.VisualAffinity);
        this.spawnPointOrSettlementTileIndex = spawnPointInfo.TileIndex;
        locationName = string.Concat(uiMapper?.Title ?? TextUtils.ErrorText(string.Format(" Missing UIMapper for spawn point visual affinity: '{0}'", (object) spawnPointInfo.VisualAffinity)));
      }
      else
      {
        int settlementInfoIndex;
        if (Snapshots.GameSnapshot.PresentationData.TryGetFirstSettlementIndexForMinorFaction((int) minorEmpireInfo.EmpireIndex, out settlementInfoIndex))
        {
          ref SettlementInfo settlementInfo = ref Snapshots.GameSnapshot.PresentationData.SettlementInfo.Data[settlementInfoIndex];
          this.spawnPointOrSettlementTileIndex = settlementInfo.TileIndex;
          locationName = settlementInfo.EntityName.ToString();
        }
      }
      // The row is shown only when a tile was found and that tile is explored. The name label is
      // updated only in that case, so a hidden row keeps its old text.
      bool isLocationVisible = this.spawnPointOrSettlementTileIndex >= 0 && Presentation.Presentation.PresentationVisibilityController.IsTileExplored(this.spawnPointOrSettlementTileIndex);
      this.spawnPointOrSettlementTransform.VisibleSelf = isLocationVisible;
      if (!isLocationVisible)
        return;
      this.spawnPointOrSettlementNameLabel.Text = TextUtils.Localize("%MercenaryManagementPanelGoToSpawnPointOrSettlementFormat", locationName, false);
    }

    private void RefreshRentMercenaryAction()
    {
      ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
      // Action infos are stored in an array indexed by the ArmyActionType value.
      ref ArmyActionInfo rentArmyAction = ref presentationData.ArmyActions[(int) ArmyActionType.RentArmy];
      // When UpdateVisibility returns false, the rest of the refresh is skipped.
      if (!this.rentArmyButton.UpdateVisibility(rentArmyAction.ArmyAction, rentArmyAction.FailureFlags, ref rentArmyAction.ActionUnlockInfo))
        return;
      // A non-negative mercenary index means the army is currently rented.
      bool isRented = presentationData.MercenaryIndex >= 0;
      ref EmpireInfo currentEmpireInfo = ref GameUtils.GetCurrentEmpireInfo();
      FixedPoint instantMoneyCost = rentArmyAction.InstantMoneyCost;
      FixedPoint moneyStock = currentEmpireInfo.MoneyStock;
      // Clickable only if the snapshot marks the action valid and no rent order is pending.
      this.rentArmyButton.SetInteractive(rentArmyAction.IsValid && this.rentArmyTicket == null);
      // While rented, the displayed cost is zero, but affordability is still computed against the
      // real cost. For example, with a cost of 50 and a stock of 30 the appendix gets 0 and false.
      this.rentArmyButton.Appendix<ActionItem_MoneyCost>()?.Refresh(isRented ? FixedPoint.Zero : instantMoneyCost, moneyStock >= instantMoneyCost);
      this.rentArmyButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(isRented);
      this.rentArmyButton.TooltipTarget.MoneyInstantCost = instantMoneyCost;
      // Stays 0 when not rented, so the duration appendix shows 0 out of the full mercenary
      // duration.
      int turnsRemaining = 0;
      if (isRented)
      {
        ref MercenaryInfo mercenaryInfo = ref Snapshots.GameSnapshot.PresentationData.MercenaryInfo.Data[presentationData.MercenaryIndex];
        string empireName = GameUtils.GetEmpireName(mercenaryInfo.RenterEmpireIndex, EmpireColor.Secondary, false, false);
        turnsRemaining = mercenaryInfo.NumberOfTurnRemaining;
        // The rented description names the renter empire and the remaining ratio, for example 3
        // turns left out of 10.
        this.rentArmyButton.TooltipTarget.Description = TextUtils.Localize("%ArmyActionTypeRentArmyRentedFormat", empireName, FormatUtils.FormatRatio(turnsRemaining, presentationData.MercenaryDurationInTurns), false, true);
      }
      else
        this.rentArmyButton.TooltipTarget.Description = TextUtils.Localize("%ArmyActionTypeRentArmyNotRentedFormat", (float) presentationData.MercenaryDurationInTurns, true);
      this.rentArmyButton.Appendix<ActionItem_Duration>()?.Refresh(turnsRemaining, presentationData.MercenaryDurationInTurns);
      // Failure texts are built from the first flag set and the unlock info. NotEnoughMoney gets
      // the formatted cost and IsOffCoolDown gets the mercenary duration as parameters, then
      // second-part flags are added to the same worker before it is applied to the button.
      IFailureWorker<ArmyActionFailureFlags_Part1> failureWorker = this.rentArmyButton.GenerateFailures(rentArmyAction.FailureFlags.FirstFailureFlags, ref rentArmyAction.ActionUnlockInfo).AppendParam(ArmyActionFailureFlags_Part1.NotEnoughMoney, FormatUtils.FormatCost(instantMoneyCost)).AppendParam(ArmyActionFailureFlags_Part1.IsOffCoolDown, (float) presentationData.MercenaryDurationInTurns);
      ((IFailureWorker) failureWorker).GenerateFailures<ArmyActionFailureFlags_Part2>(rentArmyAction.FailureFlags.SecondFailureFlags);
      this.rentArmyButton.SetFailures((IFailureWorker) failureWorker);
    }

    /// <summary>
    /// Follows the same pattern as the rent refresh, but without a pending-order check, a rented
    /// state or a duration appendix.
    /// </summary>
    private void RefreshGiveCampAction()
    {
      ref ArmyActionInfo giveCampAction = ref Snapshots.ArmyCursorSnapshot.PresentationData.ArmyActions[(int) ArmyActionType.TribesMigration];
      if (!this.giveCampButton.UpdateVisibility(giveCampAction.ArmyAction, giveCampAction.FailureFlags, ref giveCampAction.ActionUnlockInfo))
        return;
      FixedPoint instantMoneyCost = giveCampAction.InstantMoneyCost;
      FixedPoint moneyStock = GameUtils.GetCurrentEmpireInfo().MoneyStock;
      this.giveCampButton.SetInteractive(giveCampAction.IsValid);
      this.giveCampButton.Appendix<ActionItem_MoneyCost>()?.Refresh(instantMoneyCost, moneyStock >= instantMoneyCost);
      IFailureWorker<ArmyActionFailureFlags_Part1> failureWorker = this.giveCampButton.GenerateFailures(giveCampAction.FailureFlags.FirstFailureFlags, ref giveCampAction.ActionUnlockInfo).AppendParam(ArmyActionFailureFlags_Part1.NotEnoughMoney, FormatUtils.FormatCost(instantMoneyCost));
      ((IFailureWorker) failureWorker).GenerateFailures<ArmyActionFailureFlags_Part2>(giveCampAction.FailureFlags.SecondFailureFlags);
      this.giveCampButton.SetFailures((IFailureWorker) failureWorker);
      this.giveCampButton.TooltipTarget.MoneyInstantCost = giveCampAction.InstantMoneyCost;
    }

    /// <summary>
    /// For a mercenary army, the panel describes the lending empire from the mercenary record
    /// rather than the empire that currently owns the army.
    /// </summary>
    private int GetMinorFactionEmpireIndex(ArmyCursorSnapshot.Data armySnapshotData)
    {
      if (armySnapshotData.MercenaryIndex < 0)
        return armySnapshotData.EmpireIndex;
      return Snapshots.GameSnapshot.PresentationData.MercenaryInfo[armySnapshotData.MercenaryIndex].LenderEmpireIndex;
    }

    private void RentArmyButton_LeftClick()
    {
      // The order targets the cursor army by GUID. The returned ticket is kept so the refresh
      // logic can tell an order is pending.
      this.rentArmyTicket = SandboxManager.PostAndTrackOrder((Order) new OrderRentArmy()
      {
        ArmyGUID = Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID
      });
      // All three outcomes funnel into handlers that clear the ticket.
      this.rentArmyTicket.UponCompletion(new Action(this.OrderRentArmy_UponCompletion)).UponCancel(new Action(this.OrderRentArmy_UponCancel)).UponException(new Action<Exception>(this.OrderRentArmy_UponException));
      // Disabled immediately so a second click cannot post another order before the next refresh
      // sees the ticket.
      this.rentArmyButton.SetInteractive(false);
    }

    /// <summary>
    /// Rather than posting an order, this switches the cursor into give-camp mode for the cursor
    /// army and shows an instruction window titled with the minor faction's name.
    /// </summary>
    private void GiveCampButton_LeftClick()
    {
      ArmyCursorSnapshot.Data presentationData = Snapshots.ArmyCursorSnapshot.PresentationData;
      int index = this.GetMinorFactionEmpireIndex(presentationData);
      ref EmpireInfo minorFactionEmpireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[index];
      UIMapper uiMapper = (UIMapper) DataUtils.GetUIMapper<FactionUIMapper>(minorFactionEmpireInfo.CurrentFactionDefinitionName);
      Presentation.Presentation.PresentationCursorController.ChangeToGiveCampCursor(presentationData.EntityGUID);
      // The title falls back to error text when no FactionUIMapper exists for the faction's
      // definition name.
      string factionTitle = uiMapper?.Title ?? TextUtils.ErrorText(string.Format("Missing UIMapper for FactionDefinition: '{0}'", (object) minorFactionEmpireInfo.CurrentFactionDefinitionName));
      UserInstructionWindow.ShowForCursor(TextUtils.Localize("%UserInstructionGiveCampTitle", factionTitle, true));
    }

    private void ZoomToSpawnPointOrSettlementButton_LeftClick(IUIButton button)
    {
      // A negative index means the last refresh found no location, or the panel has been hidden
      // since. The camera is left in place and an error is logged.
      if (this.spawnPointOrSettlementTileIndex < 0)
      {
        Diagnostics.LogError("Trying to zoom on an invalid settlement");
      }
      else
      {
        // The tutorial is told about the interaction before the camera is centered on the cached
        // tile.
        Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.zoomToSpawnPointOrSettlementButton.Stamp);
        Presentation.Presentation.PresentationCameraController.CenterCameraAt(this.spawnPointOrSettlementTileIndex);
      }
    }

    /// <summary>
    /// On completion only the ticket is cleared; the panel is not marked dirty here.
    /// </summary>
    private void OrderRentArmy_UponCompletion() => this.rentArmyTicket = (PostOrderTicket) null;

    /// <summary>
    /// A cancelled order clears the ticket and marks the panel dirty, so the next refresh can make
    /// the rent button interactive again.
    /// </summary>
    private void OrderRentArmy_UponCancel()
    {
      this.rentArmyTicket = (PostOrderTicket) null;
      this.Dirtyfy();
    }

    /// <summary>
    /// Logs the exception, then clears the ticket and marks the panel dirty, as on cancel.
    /// </summary>
    private void OrderRentArmy_UponException(Exception e)
    {
      Diagnostics.LogException(e);
      this.rentArmyTicket = (PostOrderTicket) null;
      this.Dirtyfy();
    }
  }
}
