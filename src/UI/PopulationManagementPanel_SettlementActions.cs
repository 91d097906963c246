/*
 * Builds and drives the row of settlement action toggles in the population management panel.
 * PostLoad creates one toggle per entry of AllSettlementActions and binds it, pairing toggles and
 * actions by index. PreUnload reverses this. Refresh reads the settlement cursor snapshot and
 * pushes each action's state, costs, cooldown and failures into its toggle. When a toggle is
 * switched on, the matching sandbox order is posted for the cursor settlement. PostLoad must run
 * before Refresh or PreUnload, because both iterate allToggles.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Tooltips;
using System;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Management of population settlement special actions.
    /// </summary>
    public class PopulationManagementPanel_SettlementActions : UIComponent
    {
        /// <summary>
        /// List of Player Actions.
        /// </summary>
        private static readonly SettlementActionType[] AllSettlementActions =
        {
            SettlementActionType.BanishPopulation,
            SettlementActionType.LaunchInquisition,
            SettlementActionType.StartProcession,
            SettlementActionType.SacrificePopulation
        };

        /// <summary>
        /// Failure set passed to Bind as the hiding failure flags for every action except the
        /// sacrifice.
        /// </summary>
        private static readonly FailureFlags DefaultHidingFailures = (FailureFlags)8796093022210L;
        
        /// <summary>
        /// The sacrifice action also hides on SettlementWouldBeDestroyedBySacrifice, on top of the
        /// default set.
        /// </summary>
        private static readonly FailureFlags SacrificePopulationHidingFailures = DefaultHidingFailures |
            FailureFlags.SettlementWouldBeDestroyedBySacrifice;
        
        /// <summary>
        /// Template duplicated by ReserveChildren so there is one toggle child per action.
        /// </summary>
        [UnityEngine.SerializeField]
        private SettlementActionToggle toggleSample;

        /// <summary>
        /// Toggles in the same order as AllSettlementActions, so index i of both arrays refers to
        /// the same action; null before PostLoad and after PreUnload.
        /// </summary>
        private SettlementActionToggle[] allToggles;

        /// <inheritdoc />
        public void PostLoad()
        {
            var size = AllSettlementActions?.Length ?? 0;
            // Reserves four children named from "Item", one per action, based on toggleSample.
            UITransform.ReserveChildren(size, this.toggleSample.transform, "Item");

            // Child order decides which toggle gets which action, so reordering the children in
            // the hierarchy changes the pairing.
            var snapshotsToggles = GetComponentsInChildren<SettlementActionToggle>();

            Array.Resize(ref allToggles, size);
            // Array.Copy throws if fewer than size toggles were found, so ReserveChildren must
            // produce at least one child per action.
            Array.Copy(snapshotsToggles, allToggles, size);

            for (var i = 0; i < size; i++)
            {
                var currentAction = AllSettlementActions[i];
                var actionToggle = snapshotsToggles[i];
                // The toggle has to be loaded before Bind, because Bind adds tutorial tags only
                // when the Stamp is already loaded.
                actionToggle.LoadIfNecessary();

                if(currentAction == SettlementActionType.SacrificePopulation)
                {
                    actionToggle.Bind(currentAction, Helpers.TooltipUtils.ActionControlsWithCosts, SacrificePopulationHidingFailures);
                }
                else
                {
                    actionToggle.Bind(currentAction, Helpers.TooltipUtils.ActionControlsWithCosts, DefaultHidingFailures);
                }
                

                // Subscription is balanced by the unsubscription in PreUnload; binding twice
                // without unloading would post each order twice.
                actionToggle.SwitchOn += this.SettlementToggleAction_SwitchOn;

                allToggles[i] = actionToggle;
            }
        }

        /// <inheritdoc />
        public void PreUnload()
        {
            // Null-safe so that PreUnload called without a prior PostLoad, or called twice, is a
            // no-op.
            var size = allToggles?.Length ?? 0;

            for (var i = 0; i < size; i++)
            {
                var actionToggle = allToggles[i];

                actionToggle.SwitchOn -= this.SettlementToggleAction_SwitchOn;
                actionToggle.Unbind();
            }

            // Clearing the array makes Refresh iterate nothing until the next PostLoad.
            allToggles = null;
        }

        /// <summary>
        /// Refresh all toggles and append display for the current SimulationEntity.
        /// </summary>
        public bool Refresh()
        {
            var refreshSuccess = false;
            // Taken by ref so the empire struct is read in place and passed on to
            // RefreshAppendices without a copy.
            ref var empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();

            // A settlement owned by another empire shows no actions, and Refresh reports false.
            if (Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex != empireInfo.EmpireIndex)
            {
                return false;
            }

            // Settlements flagged as Plot get no action refresh either.
            if (Snapshots.SettlementCursorSnapshot.PresentationData.CityFlags.HasFlagFast(CityFlags.Plot))
            {
                return false;
            }

            var size = this.allToggles?.Length ?? 0;

            for (var i = 0; i < size; i++)
            {
                // The ref lets ActionUnlockInfo be passed on by ref straight from the snapshot
                // data.
                ref var info = ref Snapshots.SettlementCursorSnapshot.PresentationData.GetSettlementActionInfo(AllSettlementActions[i]);

                var actionToggle = this.allToggles[i];

                // Only toggles that UpdateVisibility reports as shown get their state, appendices
                // and tooltip refreshed.
                if (actionToggle.UpdateVisibility(info.FailureFlags, ref info.ActionUnlockInfo))
                {
                    actionToggle.State = info.IsToggledOn;
                    // An action already toggled on is not interactive, so it can't be switched off
                    // from the UI; SettlementActionToggle logs an error if that ever happens.
                    actionToggle.SetInteractive(info.IsValid && !info.IsToggledOn);
                    RefreshAppendices(ref info, actionToggle, ref empireInfo);
                    RefreshTooltip(ref info, actionToggle);
                    // The result is true as soon as at least one toggle is visible; if all are
                    // hidden it stays false.
                    refreshSuccess = true;
                }
            }

            return refreshSuccess;
        }

        /// <summary>
        /// Fills the cost, duration and activation appendices of one toggle; each appendix is
        /// optional, and missing ones are skipped through ?.
        /// </summary>
        private static void RefreshAppendices(ref SettlementActionInfo currentInfo, SettlementActionToggle currentToggle, ref EmpireInfo localEmpireInfo)
        {
            // While active, costs show zero as affordable and the duration shows the remaining
            // cooldown.
            if (currentInfo.IsToggledOn)
            {
                //the action is on
                currentToggle.Appendix<ActionItem_MoneyCost>()?.Refresh(FixedPoint.Zero, true);
                currentToggle.Appendix<ActionItem_PopulationCost>()?.Refresh(FixedPoint.Zero, true);

                // Activation feedback is lit only while cooldown remains, e.g. remaining 2 gives
                // true and remaining 0 gives false.
                currentToggle.Appendix<ActionItem_ActivationFeedback>()?.Refresh(currentInfo.RemainingCooldown > FixedPoint.Zero);

                // With remaining 3 and duration 5, both values are shown (3 of 5); if remaining
                // exceeded the duration, only the remaining time would be shown.
                if (currentInfo.RemainingCooldown <= currentInfo.CooldownDuration)
                {
                    currentToggle.Appendix<ActionItem_Duration>()?.Refresh(currentInfo.RemainingCooldown, currentInfo.CooldownDuration);
                }
                else
                {
                    currentToggle.Appendix<ActionItem_Duration>()?.Refresh(currentInfo.RemainingCooldown);
                }
            }
            else
            {
                //the action is off
                var canAffordMoneyCost = localEmpireInfo.MoneyStock >= currentInfo.MoneyCost;
                // Money affordability compares the empire stock with the cost, e.g. stock 40
                // against cost 50 gives false and the cost is shown as unaffordable.
                currentToggle.Appendix<ActionItem_MoneyCost>()?.Refresh(currentInfo.MoneyCost, canAffordMoneyCost);

                // Population affordability comes from the simulation's failure flag, not from a
                // local comparison.
                var canAffordPopulationCost = !currentInfo.FailureFlags.HasFlagFast(FailureFlags.NotEnoughPopulation);
                currentToggle.Appendix<ActionItem_PopulationCost>()?.Refresh(currentInfo.PopulationCost, canAffordPopulationCost);

                currentToggle.Appendix<ActionItem_Duration>()?.Refresh(currentInfo.RemainingCooldown);

                currentToggle.Appendix<ActionItem_ActivationFeedback>()?.Refresh(false);
            }
        }

        /// <summary>
        /// Copies costs and status into the tooltip target, then builds the failure text for the
        /// toggle.
        /// </summary>
        private static void RefreshTooltip(ref SettlementActionInfo info, SettlementActionToggle toggle)
        {
            toggle.TooltipTarget.MoneyInstantCost = info.MoneyCost;
            toggle.TooltipTarget.PopulationInstantCost = info.PopulationCost;
            toggle.TooltipTarget.CanAffordPopulationCost = !info.FailureFlags.HasFlagFast(FailureFlags.NotEnoughPopulation);

            //status
            toggle.TooltipTarget.Status = Utils.GameUtils.GetStatusDefinition(info.StatusDefinitionName);
            toggle.TooltipTarget.StatusDuration = info.StatusInitialDuration;

            // Adds formatted values to three failure kinds so their messages can show the
            // population cost, the money cost and the remaining cooldown.
            var failureWorker = toggle.GenerateFailures(info.FailureFlags, ref info.ActionUnlockInfo)
                .AppendParam(FailureFlags.NotEnoughPopulation, Utils.FormatUtils.FormatCost(info.PopulationCost))
                .AppendParam(FailureFlags.NotEnoughMoney, Utils.FormatUtils.FormatCost(info.MoneyCost))
                .AppendParam(FailureFlags.SettlementActionOnCooldown, Utils.FormatUtils.FormatDuration(info.RemainingCooldown, false));

            toggle.SetFailures(failureWorker);
        }

        /// <summary>
        /// Turns a switched-on toggle into the matching sandbox order for the settlement currently
        /// under the cursor.
        /// </summary>
        private void SettlementToggleAction_SwitchOn(SettlementActionType actionType)
        {
            Order currentOrder = null;
            // The GUID is read at click time, so the order targets whatever settlement the cursor
            // snapshot holds then.
            var settlementGuid = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID;

            switch (actionType)
            {
                case SettlementActionType.StartProcession:
                    currentOrder = new OrderSettlementStartProcession()
                    {
                        SettlementGUID = settlementGuid
                    };
                    break;

                case SettlementActionType.LaunchInquisition:
                    currentOrder = new OrderSettlementLaunchInquisition()
                    {
                        SettlementGUID = settlementGuid
                    };
                    break;
                case SettlementActionType.SacrificePopulation:
                    currentOrder = new OrderSacrificePopulation
                    {
                        SettlementGUID = settlementGuid
                    };
                    break;

                case SettlementActionType.BanishPopulation:
                    currentOrder = new OrderSettlementBanishPopulation()
                    {
                        SettlementGUID = settlementGuid
                    };
                    break;

                // Unhandled action types are logged and no order is posted.
                default:
                    Diagnostics.LogError($"SettlementActionType {actionType} is not implemented on GUI side.");
                    return;
            }

            // Posting the order does not change any toggle here; the new state shows only after a
            // later Refresh reads the updated snapshot.
            SandboxManager.PostOrder(currentOrder);
        }
    }
}
