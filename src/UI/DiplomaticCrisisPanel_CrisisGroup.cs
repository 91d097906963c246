/*
 * Drives the crisis section of the diplomacy screen, which shows the local empire's and the other
 * empire's grievances and demands side by side with the crisis action buttons. Refresh reads the
 * diplomatic and cursor snapshots, feeds each of the four child panels its side's data and the
 * cursor's selection, then decides which of the two collapsible groups (grievances or demands) is
 * open and which actions are offered. Input flows the other way: clicking an item or stepping with
 * SelectNextItem moves the diplomatic cursor, and clicking an action posts an order to the
 * sandbox, so the next Refresh shows the result. PostLoad and PreUnload wire and unwire the child
 * panels' switch events, separately from Load and Unload, which handle the group toggles, the
 * action groups and the table resize hook.
 */
using System;
using Cyrotor;
using Cyrotor.Graphics.Stamps;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.HelpLayer;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI;
	using static Cyrotor.Mercury.UI.Utils;

public class DiplomaticCrisisPanel_CrisisGroup : UIShowable
{
    [SerializeField]
    private UITransform grievancesGroup;

    [SerializeField]
    private UITransform demandsGroup;

    [SerializeField]
    private UITransform tableTransform;

    [Header("My Grievances")]
    [SerializeField]
    private UILabel myGrievancesTitle;

    [SerializeField]
    private DiplomaticCrisisPanel_GrievancesPanel myGrievances;

    [Header("My Demands")]
    [SerializeField]
    private UILabel myDemandsTitle;

    [SerializeField]
    private DiplomaticCrisisPanel_DemandsPanel myDemands;

    [SerializeField]
    private DiplomaticScreen_ActionItemsGroup myDemandsActions;

    [Header("Their Grievances")]
    [SerializeField]
    private UILabel theirGrievancesTitle;

    [SerializeField]
    private DiplomaticCrisisPanel_GrievancesPanel theirGrievances;

    [Header("Their Demands")]
    [SerializeField]
    private UILabel theirDemandsTitle;

    [SerializeField]
    private DiplomaticCrisisPanel_DemandsPanel theirDemands;

    [SerializeField]
    private DiplomaticScreen_ActionItemsGroup theirDemandsActions;

    [SerializeField]
    private DiplomaticScreen_ActionItemsGroup defusalActions;

    [SerializeField]
    private UILabel defusalWaitingLabel;

    [Header("Grievances/Demands groups")]
    [SerializeField]
    private UIShowable allGrievancesShowable;

    [SerializeField]
    private UIToggle allGrievancesToggle;

    [SerializeField]
    private UIShowable allDemandsShowable;

    [SerializeField]
    private UIToggle allDemandsToggle;

    [Header("Surrender placement")]
    [SerializeField]
    private UITransform mySide;

    [SerializeField]
    private UITransform theirSide;

    /// <summary>
    /// Last table height reported through HeightChanged; it starts at zero, so the first size
    /// change to a nonzero height fires the event.
    /// </summary>
    private float cachedHeight;

    /// <summary>
    /// Failure flags handed to Refresh on the demand action groups and on the plain defusal request
    /// group; the accept/withdraw pair and the vassalization offers pass None instead.
    /// </summary>
    public static readonly DiplomaticActionFailureFlags DiscardingFailuresDemands = DiplomaticActionFailureFlags.CantHaveStrategicResource | DiplomaticActionFailureFlags.NotAValidStateToEnterInFailure;

    public UITransform MySide => mySide;

    public UITransform TheirSide => theirSide;

    /// <summary>
    /// Reads the table's live height, which can differ from cachedHeight until the next size-change
    /// notification arrives.
    /// </summary>
    public float PrefererredHeight => tableTransform.Height;

    /// <summary>
    /// Raised with the new table height only when it differs from the last reported value, as
    /// decided in RaiseHeightChanged.
    /// </summary>
    public event Action<float> HeightChanged;

    /// <summary>
    /// Each panel receives the opposite side's item sample, so mine and theirs are cross-linked.
    /// Both grievance panels share one handler and both demand panels share another, because the
    /// event carries the owning empire index.
    /// </summary>
    public void PostLoad()
    {
        myGrievances.PostLoad(theirGrievances.GrievanceItemSample);
        theirGrievances.PostLoad(myGrievances.GrievanceItemSample);
        myDemands.PostLoad(theirDemands.DemandItemSample);
        theirDemands.PostLoad(myDemands.DemandItemSample);
        myGrievances.GrievanceSwitched += GrievancesPanel_GrievanceSwitch;
        theirGrievances.GrievanceSwitched += GrievancesPanel_GrievanceSwitch;
        myDemands.DemandSwitched += DemandsPanel_DemandSwitch;
        theirDemands.DemandSwitched += DemandsPanel_DemandSwitch;
    }

    /// <summary>
    /// Unhooks the same four handlers that PostLoad added, then unloads the child panels.
    /// </summary>
    public void PreUnload()
    {
        myGrievances.GrievanceSwitched -= GrievancesPanel_GrievanceSwitch;
        theirGrievances.GrievanceSwitched -= GrievancesPanel_GrievanceSwitch;
        myDemands.DemandSwitched -= DemandsPanel_DemandSwitch;
        theirDemands.DemandSwitched -= DemandsPanel_DemandSwitch;
        myGrievances.PreUnload();
        theirGrievances.PreUnload();
        myDemands.PreUnload();
        theirDemands.PreUnload();
    }

    /// <summary>
    /// Picks my or their grievance panel by comparing the grievance owner with the local empire,
    /// then returns the item's display position and that panel's item count.
    /// </summary>
    public void FindGrievanceIndex(int grievanceEmpireIndex, int grievanceIndex, out int itemIndex, out int itemsCount)
    {
        DiplomaticCrisisPanel_GrievancesPanel grievancesPanel = ((Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == grievanceEmpireIndex) ? myGrievances : theirGrievances);
        itemsCount = grievancesPanel.GrievanceItemsCount;
        itemIndex = grievancesPanel.IndexOfGrievance(grievanceIndex);
    }

    public void FindDemandIndex(int demandEmpireIndex, int demandIndex, out int itemIndex, out int itemsCount)
    {
        DiplomaticCrisisPanel_DemandsPanel demandsPanel = ((Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex == demandEmpireIndex) ? myDemands : theirDemands);
        itemsCount = demandsPanel.DemandItemsCount;
        itemIndex = demandsPanel.IndexOfDemand(demandIndex);
    }

    /// <summary>
    /// Steps the current selection by delta items. Grievances take priority when both a grievance
    /// and a demand index are set, and nothing happens when neither is selected.
    /// </summary>
    public void SelectNextItem(int delta)
    {
        if (Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceIndex >= 0)
        {
            SelectNextItem_Grievance(delta);
        }
        else if (Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandIndex >= 0)
        {
            SelectNextItem_Demand(delta);
        }
    }

    /// <summary>
    /// enableAutoExpand is cleared through the reference after the first auto-expansion, so the
    /// caller's flag opens a group only once until the caller sets it again.
    /// </summary>
    public void Refresh(ref bool enableAutoExpand)
    {
        DiplomaticSnapshot.Data diplomaticData = Snapshots.DiplomaticSnapshot.PresentationData;
        DiplomaticCursorSnapshot.Data cursorData = Snapshots.DiplomaticCursorSnapshot.PresentationData;
        int grievanceEmpireIndex = cursorData.GrievanceEmpireIndex;
        int grievanceIndex = cursorData.GrievanceIndex;
        int demandEmpireIndex = cursorData.DemandEmpireIndex;
        int demandIndex = cursorData.DemandIndex;
        _ = diplomaticData.LocalEmpireDiplomaticSummary.RelationSummaries[cursorData.OtherEmpireIndex];
        ref DiplomaticRelationDetailInfo relationDetails = ref cursorData.RelationDetails;
        int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
        bool grievanceSelectedOnMySide = grievanceEmpireIndex == empireIndex;
        bool demandSelectedOnMySide = demandEmpireIndex == empireIndex;
        // The cursor's selected index goes only to the panel on the side that owns it, and -1 goes
        // to the other; for example, a local-side grievance 3 gives myGrievances 3 and
        // theirGrievances -1.
        myGrievances.Refresh(relationDetails.LocalCrisisEmpireIndex, ref relationDetails.LocalGrievanceInfo, relationDetails.IsLocalGrievanceValidPerGrievanceIndex, ref relationDetails.LocalAvailableGrievances, grievanceSelectedOnMySide ? grievanceIndex : (-1));
        // Titles embed each panel's item count read after its Refresh, so they match the rebuilt
        // lists.
        myGrievancesTitle.Text = TextUtils.Localize("%DiplomaticCrisisPanelMyGrievancesTitle", myGrievances.GrievanceItemsCount);
        myDemands.Refresh(relationDetails.LocalCrisisEmpireIndex, ref relationDetails.LocalDemandInfo, relationDetails.IsLocalDemandValidPerDemandIndex, ref relationDetails.LocalOnGoingDemands, relationDetails.LocalOnGoingDemandMoralGain, demandSelectedOnMySide ? demandIndex : (-1));
        myDemandsTitle.Text = TextUtils.Localize("%DiplomaticCrisisPanelMyDemandsTitle", myDemands.DemandItemsCount);
        theirGrievances.Refresh(relationDetails.OtherCrisisEmpireIndex, ref relationDetails.OtherGrievanceInfo, relationDetails.IsOtherGrievanceValidPerGrievanceIndex, ref relationDetails.OtherAvailableGrievances, grievanceSelectedOnMySide ? (-1) : grievanceIndex);
        theirGrievancesTitle.Text = TextUtils.Localize("%DiplomaticCrisisPanelTheirGrievancesTitle", theirGrievances.GrievanceItemsCount);
        theirDemands.Refresh(relationDetails.OtherCrisisEmpireIndex, ref relationDetails.OtherDemandInfo, relationDetails.IsOtherDemandValidPerDemandIndex, ref relationDetails.OtherOnGoingDemands, relationDetails.OtherOnGoingDemandMoralGain, demandSelectedOnMySide ? (-1) : demandIndex);
        theirDemandsTitle.Text = TextUtils.Localize("%DiplomaticCrisisPanelTheirDemandsTitle", theirDemands.DemandItemsCount);
        // Taken from the local grievance panel only; auto-expansion below opens demands when this
        // is zero and any demands exist, even if the other side has grievances.
        int grievanceItemsCount = myGrievances.GrievanceItemsCount;
        bool hasGrievances = myGrievances.GrievanceItemsCount > 0 || theirGrievances.GrievanceItemsCount > 0;
        bool hasDemands = myDemands.DemandItemsCount > 0 || theirDemands.DemandItemsCount > 0;
        // Group toggles are interactive only when at least one side has items in that group.
        allGrievancesToggle.UITransform.InteractiveSelf = hasGrievances;
        allDemandsToggle.UITransform.InteractiveSelf = hasDemands;
        // Priority for opening a group is a selected grievance, then a selected demand, then the
        // one-time auto-expansion; opening one group closes the other.
        if (grievanceIndex >= 0)
        {
            UpdateGrievancesVisibility(value: true, instant: false);
        }
        else if (demandIndex >= 0)
        {
            UpdateDemandsVisibility(value: true, instant: false);
        }
        else if (enableAutoExpand)
        {
            _ = theirGrievances.GrievanceItemsCount;
            _ = myDemands.DemandItemsCount;
            _ = theirDemands.DemandItemsCount;
            if (grievanceItemsCount == 0 && hasDemands)
            {
                UpdateDemandsVisibility(value: true, instant: true);
            }
            else if (hasGrievances)
            {
                UpdateGrievancesVisibility(value: true, instant: true);
            }
            enableAutoExpand = false;
        }
        // Empty groups are closed instantly and the other group is opened if it has content, which
        // overrides any choice made above.
        if (!hasGrievances)
        {
            UpdateGrievancesVisibility(value: false, instant: true);
            if (hasDemands)
            {
                UpdateDemandsVisibility(value: true, instant: false);
            }
        }
        if (!hasDemands)
        {
            UpdateDemandsVisibility(value: false, instant: true);
            if (hasGrievances)
            {
                UpdateGrievancesVisibility(value: true, instant: false);
            }
        }
        // Actions and help-layer tags are refreshed last, after the toggle states are final,
        // because the taggers read those states.
        RefreshActions();
        RefreshDemadsGroupStampTags();
        RefreshGrievancesGroupStampTags();
    }

    public void Clear()
    {
        myGrievances.Clear();
        myDemands.Clear();
        theirGrievances.Clear();
        theirDemands.Clear();
    }

    /// <summary>
    /// Territory highlights are cleared before all grievance territories are shown, so no highlight
    /// from another view remains; hiding clears them again.
    /// </summary>
    protected override void OnBeginShow(bool instant)
    {
        base.OnBeginShow(instant);
        Cyrotor.Mercury.Presentation.Presentation.PresentationTerritoryHighlightController.ClearAllTerritoryVisibility();
        Cyrotor.Mercury.Presentation.Presentation.PresentationTerritoryHighlightController.SetAllTerritoryInGrievanceVisibility(visible: true);
    }

    protected override void OnBeginHide(bool instant)
    {
        base.OnBeginHide(instant);
        Cyrotor.Mercury.Presentation.Presentation.PresentationTerritoryHighlightController.ClearAllTerritoryVisibility();
    }

    /// <summary>
    /// Child toggles, action groups and the table resize hook are set up before base.Load, and the
    /// click and switch handlers are attached after it; Unload detaches all of them.
    /// </summary>
    protected override void Load()
    {
        allGrievancesToggle.LoadIfNecessary();
        allDemandsToggle.LoadIfNecessary();
        myDemandsActions.LoadIfNecessary();
        theirDemandsActions.LoadIfNecessary();
        defusalActions.LoadIfNecessary();
        tableTransform.PositionOrSizeChange += TableTransform_PositionOrSizeChange;
        base.Load();
        allGrievancesToggle.Switch += GrievancesToggle_Switch;
        allDemandsToggle.Switch += DemandsToggle_Switch;
        myDemandsActions.OnClick += ActionItem_OnClick;
        theirDemandsActions.OnClick += ActionItem_OnClick;
        defusalActions.OnClick += ActionItem_OnClick;
    }

    protected override void Unload()
    {
        tableTransform.PositionOrSizeChange -= TableTransform_PositionOrSizeChange;
        myDemandsActions.OnClick -= ActionItem_OnClick;
        theirDemandsActions.OnClick -= ActionItem_OnClick;
        defusalActions.OnClick -= ActionItem_OnClick;
        allGrievancesToggle.Switch -= GrievancesToggle_Switch;
        allDemandsToggle.Switch -= DemandsToggle_Switch;
        base.Unload();
    }

    /// <summary>
    /// Opening grievances closes demands. The recursion stops because the closing call passes false
    /// and so does not call back. The toggle state is set to mirror the visibility, and the stamp
    /// tags follow it.
    /// </summary>
    private void UpdateGrievancesVisibility(bool value, bool instant)
    {
        allGrievancesShowable.UpdateVisibility(value, instant);
        allGrievancesToggle.State = value;
        if (value)
        {
            UpdateDemandsVisibility(value: false, instant);
        }
        RefreshGrievancesGroupStampTags();
    }

    /// <summary>
    /// Mirror of UpdateGrievancesVisibility with the two groups' roles swapped.
    /// </summary>
    private void UpdateDemandsVisibility(bool value, bool instant)
    {
        allDemandsShowable.UpdateVisibility(value, instant);
        allDemandsToggle.State = value;
        if (value)
        {
            UpdateGrievancesVisibility(value: false, instant);
        }
        RefreshDemadsGroupStampTags();
    }

    /// <summary>
    /// Stays on the side that owns the current demand and wraps around that side's list.
    /// </summary>
    private void SelectNextItem_Demand(int delta)
    {
        int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
        int demandEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandEmpireIndex;
        int demandIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.DemandIndex;
        if (empireIndex != demandEmpireIndex)
        {
            _ = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherDemandInfo.Data[demandIndex];
        }
        else
        {
            _ = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalDemandInfo.Data[demandIndex];
        }
        DiplomaticCrisisPanel_DemandsPanel demandsPanel = ((empireIndex == demandEmpireIndex) ? myDemands : theirDemands);
        int demandItemsCount = demandsPanel.DemandItemsCount;
        int itemPosition = demandsPanel.IndexOfDemand(demandIndex);
        // The C# remainder keeps the sign of the dividend, so a negative result is shifted up:
        // with 4 items at position 0 and delta -1, (0 - 1) % 4 is -1, and adding 4 gives 3, the
        // last item.
        itemPosition = (itemPosition + delta) % demandItemsCount;
        if (itemPosition < 0)
        {
            itemPosition += demandItemsCount;
        }
        // Converts the display position back to a demand index and moves the cursor there; the
        // next Refresh reflects the new selection.
        int nextDemandIndex = demandsPanel.FindDemandIndexAt(itemPosition);
        Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, new DiplomaticDemandSelection
        {
            EmpireIndex = demandEmpireIndex,
            DemandIndex = nextDemandIndex
        });
    }

    /// <summary>
    /// Same wrap-around stepping as SelectNextItem_Demand, applied to the grievance list on the
    /// owning side.
    /// </summary>
    private void SelectNextItem_Grievance(int delta)
    {
        int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
        int grievanceEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceEmpireIndex;
        int grievanceIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.GrievanceIndex;
        if (grievanceEmpireIndex != empireIndex)
        {
            _ = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.OtherGrievanceInfo.Data[grievanceIndex];
        }
        else
        {
            _ = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails.LocalGrievanceInfo.Data[grievanceIndex];
        }
        DiplomaticCrisisPanel_GrievancesPanel grievancesPanel = ((empireIndex == grievanceEmpireIndex) ? myGrievances : theirGrievances);
        int grievanceItemsCount = grievancesPanel.GrievanceItemsCount;
        int itemPosition = grievancesPanel.IndexOfGrievance(grievanceIndex);
        itemPosition = (itemPosition + delta) % grievanceItemsCount;
        if (itemPosition < 0)
        {
            itemPosition += grievanceItemsCount;
        }
        int nextGrievanceIndex = grievancesPanel.FindGrievanceIndexAt(itemPosition);
        Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, new DiplomaticGrievanceSelection
        {
            EmpireIndex = grievanceEmpireIndex,
            GrievanceIndex = nextGrievanceIndex
        });
    }

    /// <summary>
    /// Chooses the buttons of the three action groups from the relation's state and any pending
    /// treaty proposal.
    /// </summary>
    private void RefreshActions()
    {
        int empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
        int otherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex;
        ref DiplomaticRelationDetailInfo relationDetails = ref Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
        ref DiplomaticRelationSummaryInfo relationSummary = ref Snapshots.DiplomaticSnapshot.PresentationData.LocalEmpireDiplomaticSummary.RelationSummaries[otherEmpireIndex];
        Cyrotor.UI.UITexture icon = Cyrotor.UI.UITexture.None;
        string description = string.Empty;
        // The waiting label is visible only when a treaty description can be extracted from the
        // relation details, and it shows that description.
        defusalWaitingLabel.UITransform.VisibleSelf = GameUtils.Diplomacy.TryExtractTreaty(ref relationDetails, out icon, out description);
        defusalWaitingLabel.Text = description;
        bool isInDefusal = relationSummary.CurrentState == DiplomaticStateType.Defusal;
        _ = Snapshots.DiplomaticCursorSnapshot.PresentationData.RelationDetails;
        Cyrotor.Mercury.Simulation.TreatyType treatyType = relationDetails.TreatyInfo.TreatyType;
        TreatyStatus status = relationDetails.TreatyInfo.PropositionInfo.Status;
        // A proposal counts as pending while it is ongoing or waiting for a signature. The
        // accept/withdraw pair appears only for the empire whose signature is needed, and the
        // other side sees no defusal buttons.
        bool isProposalPending = status == TreatyStatus.OnGoingProposition || status == TreatyStatus.WaitingForEmpireSignature;
        bool isLocalSignatureNeeded = relationDetails.TreatyInfo.PropositionInfo.EmpireIndexWhoNeedToSign == empireIndex;
        // Outside defusal, each demand group gets its bulk actions only when that side has
        // demands. A pending surrender gates the defusal group; otherwise the group offers a
        // defusal request or surrendering all territories.
        if (!isInDefusal)
        {
            if (myDemands.DemandItemsCount > 0)
            {
                myDemandsActions.Refresh(DiplomaticAction.CeaseAllDemands, DiscardingFailuresDemands);
            }
            else
            {
                myDemandsActions.Clear();
            }
            if (theirDemands.DemandItemsCount > 0)
            {
                theirDemandsActions.Refresh(DiplomaticAction.AcceptAllDemands, DiplomaticAction.RejectAllDemands, DiscardingFailuresDemands);
            }
            else
            {
                theirDemandsActions.Clear();
            }
            if (treatyType == Cyrotor.Mercury.Simulation.TreatyType.Surrender && isProposalPending)
            {
                if (isLocalSignatureNeeded)
                {
                    defusalActions.Refresh(DiplomaticAction.AcceptDefusal, DiplomaticAction.WithdrawDefusal, DiplomaticActionFailureFlags.None);
                }
                else
                {
                    defusalActions.Clear();
                }
            }
            else
            {
                defusalActions.Refresh(DiplomaticAction.RequestDefusal, DiplomaticAction.SurrenderAllTerritories, DiscardingFailuresDemands);
            }
            return;
        }
        // In defusal both demand groups are emptied. A pending vassalization gates the defusal
        // group the same way a pending surrender does outside defusal; otherwise vassalization and
        // tributary offers are shown.
        myDemandsActions.Clear();
        theirDemandsActions.Clear();
        if (treatyType == Cyrotor.Mercury.Simulation.TreatyType.Vassalization && isProposalPending)
        {
            if (isLocalSignatureNeeded)
            {
                defusalActions.Refresh(DiplomaticAction.AcceptDefusal, DiplomaticAction.WithdrawDefusal, DiplomaticActionFailureFlags.None);
            }
            else
            {
                defusalActions.Clear();
            }
        }
        else
        {
            defusalActions.Refresh(DiplomaticAction.OfferVassalization, DiplomaticAction.OfferTributary, DiplomaticActionFailureFlags.None);
        }
    }

    /// <summary>
    /// Mathf.Approximately filters out tiny float drift, so listeners are not notified when a size
    /// change leaves the height practically the same.
    /// </summary>
    private void RaiseHeightChanged()
    {
        float height = tableTransform.Height;
        if (!Mathf.Approximately(height, cachedHeight))
        {
            cachedHeight = height;
            this.HeightChanged?.Invoke(height);
        }
    }

    private void RefreshDemadsGroupStampTags()
    {
        StampUtils.RefreshTagsIfLoaded(ref demandsGroup.Stamp, DemandsGroup_Tagger);
    }

    private void RefreshGrievancesGroupStampTags()
    {
        StampUtils.RefreshTagsIfLoaded(ref grievancesGroup.Stamp, GrievancesGroup_Tagger);
    }

    /// <summary>
    /// Reports the enabled help-layer tag while the grievances toggle is on, and returns false with
    /// an empty tag when it is off.
    /// </summary>
    private bool GrievancesGroup_Tagger(out StaticString tag)
    {
        tag = StaticString.Empty;
        if (allGrievancesToggle.State)
        {
            tag = HelpLayerTags.EnabledTag;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Demands counterpart of GrievancesGroup_Tagger, keyed on the demands toggle.
    /// </summary>
    private bool DemandsGroup_Tagger(out StaticString tag)
    {
        tag = StaticString.Empty;
        if (allDemandsToggle.State)
        {
            tag = HelpLayerTags.EnabledTag;
            return true;
        }
        return false;
    }

    /// <summary>
    /// All three action groups share this handler; the order targets the empire the cursor is
    /// currently on.
    /// </summary>
    private void ActionItem_OnClick(DiplomaticAction diplomaticAction)
    {
        SandboxManager.PostOrder(new OrderDiplomaticAction
        {
            OtherEmpireIndex = Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex,
            DiplomaticAction = diplomaticAction
        });
    }

    /// <summary>
    /// The switch state is ignored: any switch moves the cursor to that grievance, and the tutorial
    /// is told the crisis tab was used.
    /// </summary>
    private void GrievancesPanel_GrievanceSwitch(int empireIndex, int grievanceIndex, bool state)
    {
        Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, new DiplomaticGrievanceSelection
        {
            EmpireIndex = empireIndex,
            GrievanceIndex = grievanceIndex
        });
        Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.NotifyDiplomacyTabOpened(DiplomaticScreenMode.Crisis);
    }

    /// <summary>
    /// Works like the grievance handler but sends no tutorial notification.
    /// </summary>
    private void DemandsPanel_DemandSwitch(int empireIndex, int demandIndex, bool state)
    {
        Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDiplomaticCursor(Snapshots.DiplomaticCursorSnapshot.PresentationData.OtherEmpireIndex, new DiplomaticDemandSelection
        {
            EmpireIndex = empireIndex,
            DemandIndex = demandIndex
        });
    }

    /// <summary>
    /// Toggle clicks animate, unlike the instant collapses that Refresh applies to empty groups.
    /// </summary>
    private void GrievancesToggle_Switch(IUIToggle source, bool state)
    {
        UpdateGrievancesVisibility(state, instant: false);
    }

    private void DemandsToggle_Switch(IUIToggle source, bool state)
    {
        UpdateDemandsVisibility(state, instant: false);
    }

    /// <summary>
    /// Position-only changes are ignored, since only a size change can alter the reported height.
    /// </summary>
    private void TableTransform_PositionOrSizeChange(bool positionChanged, bool sizeChanged)
    {
        if (sizeChanged)
        {
            RaiseHeightChanged();
        }
    }
}
