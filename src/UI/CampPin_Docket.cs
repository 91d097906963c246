/*
 * Shows a docket on a camp pin with three action groups: an attach-territory-mode toggle, an
 * attach-camp button with its cost, and give-camp and next-camp buttons. Load subscribes to the
 * controls and binds the attach tooltip, Bind stores the client and sets the tooltip text, the pin
 * calls RefreshVisibility and then Refresh, Unbind stops effects and drops the client, and Unload
 * undoes Load. Each group's visibility and interactivity comes from the current cursor type, the
 * cursor and game snapshots, and failure flags. User input is only forwarded to the client; the
 * docket posts no orders itself.
 */
using System;
using Cyrotor.Graphics.Maps;
using Cyrotor.Graphics.Profiling;
using Cyrotor.Graphics.Themes;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.Mercury.UI.Windows;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    /// <summary>
    /// Represents the Settlement docket.
    /// </summary>
    public class CampPin_Docket : UIShowable
    {
        #region Fields

        [SerializeField] private UILabel title;
        [Header("Attach Territory Mode")]
        [SerializeField] private UIToggle attachTerritoryModeToggle;
        [SerializeField] private UITooltip attachTerritoryModeTooltip;
        [Header("Attach Camp")]
        [SerializeField] private UIButton attachCampButton;
        [SerializeField] private UILabel attachCampCostLabel;
        [SerializeField] private UITooltip attachCampTooltip;
        [SerializeField] private UIFxRenderer[] attachCampFxs;
        /// <summary>
        /// Runs parallel to attachCampFxs: Load sizes it to the same length, and each slot holds
        /// one effect's play state, passed by ref to FXUtils.
        /// </summary>
        private bool[] isAttachCampFxPlaying;
        [Header("Give Camp")]
        [SerializeField] private UITransform giveCampGroup;
        [SerializeField] private UIButton giveCampButton;
        [SerializeField] private UITooltip giveCampTooltip;
        [SerializeField] private UIButton nextCampButton;
        [SerializeField] private UITooltip nextCampTooltip;

        #endregion

        #region Internal

        /// <summary>
        /// Set by Bind and cleared by Unbind; the event handlers call it without a null check, so
        /// they rely on a bound client.
        /// </summary>
        private IClient client;

        /// <summary>
        /// Reused across binds: Bind sets title and description, RefreshAttachCampButton sets costs
        /// and failures, and Unbind clears it.
        /// </summary>
        private SettlementActionTooltipTarget attachCampTooltipTarget = new SettlementActionTooltipTarget();

        #endregion

        #region Public

        /// <summary>
        /// Client of a <see cref="CampPin_Docket"/>.
        /// </summary>
        public interface IClient
        {
            /// <summary>
            /// Returned by ref so the docket can read the client's live settlement entry.
            /// </summary>
            ref SettlementInfo SettlementInfo { get; }

            void SwitchAttachTerritoryMode(bool enable);

            void StartPreviewAttachTerritory();

            void StopPreviewAttachTerritory();

            void RequestAttachCamp();

            void FocusNextGivableCamp();

            void RequestGiveCamp();
        }

        /// <summary>
        /// Binds a <see cref="SettlementInfo"/> to this instance of <see cref="CampPin_Docket"/> using the provided <see cref="IClient"/>.
        /// </summary>
        public void Bind(ref SettlementInfo settlementInfo, IClient client)
        {
            var mapper = DataUtils.EnumUIMappers.GetEnumUIMapper(SettlementActionType.AttachTerritoryToCity);

            // With no mapper, error-formatted text naming the action is used instead, so the
            // missing mapper is visible in the tooltip.
            if (mapper != null)
            {
                this.attachCampTooltipTarget.Title = mapper.Title;
                this.attachCampTooltipTarget.Description = mapper.Description;
            }
            else
            {
                this.attachCampTooltipTarget.Title = TextUtils.ErrorText(SettlementActionType.AttachTerritoryToCity.ToString());
                this.attachCampTooltipTarget.Description = TextUtils.ErrorText($"Missing UIMapper '{SettlementActionType.AttachTerritoryToCity.ToString()}'");
            }

            this.client = client;
        }

        /// <summary>
        /// Unbinds the last <see cref="SettlementInfo"/> provided at the last call of <see cref="Bind"/>.
        /// </summary>
        public void Unbind()
        {
            // Effects are stopped while their state array is still in use, before the client is
            // dropped.
            this.UpdateAllAttachCampFxs(false);

            this.client = null;

            this.attachCampTooltipTarget.Clear();
        }

        /// <summary>
        /// Refresh this instance visibility of <see cref="CampPin_Docket"/> considering the given <paramref name="flags"/>.
        /// </summary>
        public bool RefreshVisibility(CampPinsConfig.Flags flags)
        {
            // For example, flags that include Docket show the docket and return true, and the pin
            // then calls Refresh.
            bool visibility = (flags & CampPinsConfig.Flags.Docket) != 0;
            this.UpdateVisibility(visibility);
            return visibility;
        }

        /// <summary>
        /// Refreshes content with last given <see cref="SettlementInfo"/> during call of <see cref="Bind"/>.
        /// </summary>
        public void Refresh(ref SettlementInfo settlementInfo)
        {
            if (settlementInfo.TerritoryCount > 1)
                Diagnostics.LogWarning("Expected only one Territory.");

            int territoryIndex = Snapshots.GameSnapshot.PresentationData.GetTerritoryIndexForSettlement(settlementInfo.SimulationEntityGUID);
            ref var territoryInfo = ref Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[territoryIndex];
            this.title.Text = territoryInfo.LocalizedName;

            // Attach Territory Mode.
            this.RefreshAttachTerritoryModeToggle(ref settlementInfo);

            // Settle New Camp.
            this.RefreshAttachCampButton(ref settlementInfo);

            // Give Camp To Player.
            this.RefreshGiveCampButtons(ref settlementInfo);
        }


        #endregion

        #region IUIShowable Overrides

        protected override void Load()
        {
            this.attachCampTooltip.LoadIfNecessary();
            this.attachTerritoryModeToggle.LoadIfNecessary();
            this.attachCampButton.LoadIfNecessary();
            this.giveCampButton.LoadIfNecessary();
            this.nextCampButton.LoadIfNecessary();

            base.Load();

            // Array.Resize allocates a new array when the field is null, which it is after Unload;
            // with no effects assigned the length is 0.
            Array.Resize(ref this.isAttachCampFxPlaying, this.attachCampFxs?.Length ?? 0);

            // The tooltip is bound after base.Load, to the same target object that Bind and the
            // refresh methods fill.
            this.attachCampTooltip.Bind(TooltipUtils.ActionControlsWithCosts, this.attachCampTooltipTarget);

            // HUD Mode Toggle.
            this.attachTerritoryModeToggle.Switch += this.AttachTerritoryModeToggle_Switch;

            // Camp Attachment.
            this.attachCampButton.LeftClick += this.AttachCampButton_LeftClick;

            // Give Camp to the Player
            this.giveCampButton.LeftClick += this.GiveCampButton_LeftClick;
            this.nextCampButton.LeftClick += this.NextCampButton_LeftClick;
        }

        protected override void Unload()
        {
            // HUD Mode Toggle.
            this.attachTerritoryModeToggle.Switch -= this.AttachTerritoryModeToggle_Switch;

            // Camp Attachment.
            this.attachCampButton.LeftClick -= this.AttachCampButton_LeftClick;

            // Give Camp to the Player
            this.giveCampButton.LeftClick -= this.GiveCampButton_LeftClick;
            this.nextCampButton.LeftClick -= this.NextCampButton_LeftClick;

            this.attachCampTooltip.Unbind(true);

            // Cleared so the next Load allocates a fresh state array.
            this.isAttachCampFxPlaying = null;

            base.Unload();
        }

        #endregion

        #region Attach Territory Mode

        /// <summary>
        /// Failure flags that hide the attach-camp button outright instead of only disabling it;
        /// IsAttachCampButtonShown tests both the city-level and the per-camp failures against it.
        /// </summary>
        public static readonly FailureFlags AttachTerritoryHidingFailureFlags = (FailureFlags)569L;

        private void RefreshAttachTerritoryModeToggle(ref SettlementInfo settlementInfo)
        {
            bool visibility = AbstractSettlementPin.IsAttachTerritoryModeToggleShown(ref settlementInfo);
            this.attachTerritoryModeToggle.UITransform.VisibleSelf = visibility;
            if (!visibility)
                return;

            var allSettlementsWindow = WindowsUtils.GetWindow<AllSettlementsWindow>();
            // The toggle reads as on only when the window is shown, is in MergeTerritories mode,
            // and its merge cache refers to this settlement.
            bool isToggleEnabled =
                allSettlementsWindow.Shown &&
                allSettlementsWindow.CurrentMode == AllSettlementsWindow.Mode.MergeTerritories &&
                allSettlementsWindow.CurrentMergeTerritoriesCache.SettlementGuid == settlementInfo.SimulationEntityGUID;
            this.attachTerritoryModeToggle.State = isToggleEnabled;

            // The shared builder is cleared first so earlier text is not carried into this
            // tooltip.
            GameUtils.StringBuilder.Clear();
            TextUtils.StartLocalize("%SettlementPinAttachTerritoryModeCampAttachCity").Translate(GameUtils.StringBuilder);

            // When the toggle is on, the mask is 0, so no reasons are listed and the toggle stays
            // interactive and can be switched off. When it is off, only the failures in the
            // mode-disabling set count: one such failure appends its reason to the tooltip and
            // makes the toggle non-interactive.
            var mask = isToggleEnabled ? (FailureFlags)0 : (settlementInfo.CanBeAttachedToAnyCityFailures & GameUtils.Settlement.Merge.MergeTerritoriesModeDisablingFailureFlags);
            mask.GenerateFailures().Translate(GameUtils.StringBuilder, true);

            this.attachTerritoryModeTooltip.Message = GameUtils.StringBuilder.ToString();

            this.attachTerritoryModeToggle.UITransform.InteractiveSelf = (mask == 0);
        }

        #endregion

        #region Attach Camps

        private void RefreshAttachCampButton(ref SettlementInfo settlementInfo)
        {
            var isVisible = this.IsAttachCampButtonShown(ref settlementInfo, out var cost, out var failures);
            this.attachCampButton.UITransform.VisibleSelf = isVisible;

            // Effects follow visibility alone, so they also play while the button is shown but not
            // interactive.
            this.UpdateAllAttachCampFxs(isVisible);

            if (!isVisible)
                return;

            // Failures outside the hiding mask leave the button visible but not clickable.
            this.attachCampButton.UITransform.InteractiveSelf = (failures == 0);

            ref var settlementActionInfo = ref Snapshots.SettlementCursorSnapshot.PresentationData.SettlementActionInfos[(int)SettlementActionType.AttachTerritoryToCity];
            var failureWorker = failures.GenerateFailures();

            // Display cost.
            string costString = string.Empty;
            bool canAfford = true;
            // The currency depends on AttachWithMoney. Only the matching shortage flag sets
            // canAfford and gets the cost string as its failure parameter, and the other
            // currency's instant cost is set to 0 on the tooltip target.
            if (settlementActionInfo.AttachWithMoney)
            {
                costString = FormatUtils.FormatMoneyCost(cost, true);
                canAfford = (failures & FailureFlags.InsufficientResources) == 0;
                failureWorker.AppendParam(FailureFlags.InsufficientResources, costString);
                this.attachCampTooltipTarget.MoneyInstantCost = cost;
                this.attachCampTooltipTarget.CultureInstantCost = 0;
            }
            else
            {
                costString = FormatUtils.FormatCultureCost(cost, true);
                canAfford = (failures & FailureFlags.InsufficientCulture) == 0;
                // Only the culture path marks an unaffordable cost in the label text; the money
                // path passes true to its formatter instead.
                if (!canAfford) // Localize the culture cost as unaffordable:
                    costString = FormatUtils.FormatAsUnaffordable(costString);
                failureWorker.AppendParam(FailureFlags.InsufficientCulture, costString);
                this.attachCampTooltipTarget.MoneyInstantCost = 0;
                this.attachCampTooltipTarget.CultureInstantCost = cost;
                this.attachCampTooltipTarget.CanAffordCultureCost = canAfford;
            }

            this.attachCampTooltipTarget.Failures = failureWorker.Translate(false);
            this.attachCampCostLabel.Text = costString;

            // The tooltip is told its target has changed so it can pick up the new cost and
            // failure values.
            this.attachCampTooltip.OnContentChanged();
        }

        /// <summary>
        /// Each check that fails returns false early, leaving cost at 0; failures may already hold
        /// the city-level flags by then.
        /// </summary>
        private bool IsAttachCampButtonShown(ref SettlementInfo settlementInfo, out Cyrotor.FixedPoint cost, out FailureFlags failures)
        {
            cost = 0;
            failures = 0;

            if (Presentation.Presentation.PresentationCursorController.CurrentCursor is not SettlementCursor)
                return false;

            var cursorSnapshot = Snapshots.SettlementCursorSnapshot.PresentationData;
            var guid = (SimulationEntityGUID)settlementInfo.SimulationEntityGUID;
            // Avoid displaying the group for the cursor's Settlement itself.
            if (cursorSnapshot.SettlementGUID == guid)
                return false;

            // Check if the cursor's Settlement is a City owned by the local empire.
            if (cursorSnapshot.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex ||
                cursorSnapshot.SettlementStatus != SettlementStatuses.City)
                return false;

            // Get AttachTerritoryToCity failure flags to determine hiding button:
            ref var settlementActionInfo = ref cursorSnapshot.SettlementActionInfos[(int)SettlementActionType.AttachTerritoryToCity];
            // Starts with the city-level action failures and then ORs in the per-camp failures, so
            // a flag from either source can hide or disable the button.
            failures = settlementActionInfo.FailureFlags;
            if ((failures & AttachTerritoryHidingFailureFlags) != 0)
                return false;

            // Get AttachTerritoryToCity failure flags and cost from the AttachAdjacentTerritoryInfo.
            int attachIndex = cursorSnapshot.IndexOfAttachAdjacentTerritoryInfo((ulong)guid);
            // A camp with no attach entry for the cursor's city gets no button.
            if (attachIndex < 0)
                return false;
            ref var attachAdjacentTerritoryInfo = ref cursorSnapshot.AttachAdjacentTerritoryInfo[attachIndex];
            cost = attachAdjacentTerritoryInfo.Cost;
            failures |= attachAdjacentTerritoryInfo.FailureFlags;

            // Check if we are in a failure state that should hide the button.
            bool isVisible = ((failures & AttachTerritoryHidingFailureFlags) == 0);
            return isVisible;
        }

        private void UpdateAllAttachCampFxs(bool play)
        {
            int count = this.attachCampFxs?.Length ?? 0;
            // Loops over attachCampFxs, so no effects assigned means nothing to play or stop.
            for (int i = 0; i < count; i++)
                FXUtils.StartOrStopFX(this.attachCampFxs[i], play, ref this.isAttachCampFxPlaying[i]);
        }

        #endregion

        #region Give camps to player

        private bool IsGiveCampButtonShown(ref SettlementInfo settlementInfo, out FailureFlags failures)
        {
            failures = 0;

            // Requires the give-camp cursor and a snapshot refreshed since it started, so stale
            // data from an earlier cursor session is not used.
            if (Presentation.Presentation.PresentationCursorController.CurrentCursor is not GiveCampCursor
                || !Snapshots.GiveCampCursorSnapshot.HasBeenRefreshedSinceStarted)
                return false;

            // Camp does not belongs to us
            if (settlementInfo.EmpireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex)
                return false;

            // Is this camp givable?
            var indexInfo = Snapshots.GiveCampCursorSnapshot.PresentationData.IndexOfInfo(settlementInfo.SimulationEntityGUID);
            // A camp missing from the givable list gets no buttons.
            if (indexInfo < 0)
                return false;

            ref var availableGivableCampInfo = ref Snapshots.GiveCampCursorSnapshot.PresentationData.LocalEmpireGiveCampInfo.Data[indexInfo];

            failures = availableGivableCampInfo.FailureFlags;
            // Visible only when there are no failures, so the caller's failures are always 0 once
            // the group is shown, and interactivity then depends only on the end-turn UI lock.
            return failures == 0;

        }

        private void RefreshGiveCampButtons(ref SettlementInfo settlementInfo)
        {
            FailureFlags failures = 0;
            var isVisible = this.IsGiveCampButtonShown(ref settlementInfo, out failures);
            this.giveCampGroup.VisibleSelf = isVisible;
            if (!isVisible)
                return;

            this.giveCampButton.UITransform.InteractiveSelf = failures == 0 && !Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn;

            // The asking empire's name fills both tooltips, in text color.
            var empireName = GameUtils.GetEmpireName(Snapshots.GiveCampCursorSnapshot.PresentationData.EmpireAskingIndex, EmpireColor.Text, false);
            GameUtils.StringBuilder.Clear();
            TextUtils.StartLocalize("%SettlementScreenGiveCampDescription", 2).AddParam(settlementInfo.EntityName.ToString(), true).AddParam(empireName, false).Translate(GameUtils.StringBuilder);
            this.giveCampTooltip.Message = GameUtils.StringBuilder.ToString();

            // With a single givable camp, cycling would land on the same camp, so the next button
            // is hidden.
            var isFwdVisible = Snapshots.GiveCampCursorSnapshot.PresentationData.LocalEmpireSortedGiveCampInfo.Length > 1;
            this.nextCampButton.UITransform.VisibleSelf = isFwdVisible;
            if (isFwdVisible)
                this.nextCampTooltip.Message = TextUtils.StartLocalize("%SettlementScreenNextGiveCampDescription", 1).AddParam(empireName, false).Translate();
        }

        #endregion

        #region Events handling

        private void AttachTerritoryModeToggle_Switch(IUIToggle source, bool state)
        {
            // The toggle's new state decides whether the client opens or hides the all-settlements
            // window.
            this.client.SwitchAttachTerritoryMode(state);
        }

        private void AttachCampButton_LeftClick(IUIButton source)
        {
            // The tutorial controller is notified of the interaction before the attach request is
            // forwarded.
            Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.attachCampButton.Stamp);
            this.client.RequestAttachCamp();
        }

        private void GiveCampButton_LeftClick(IUIButton source)
        {
            // The client checks the cursor type before posting the give order.
            this.client.RequestGiveCamp();
        }

        private void NextCampButton_LeftClick(IUIButton source)
        {
            // The client moves the camera to the next camp in the sorted givable list.
            this.client.FocusNextGivableCamp();
        }

        #endregion
    }
}
