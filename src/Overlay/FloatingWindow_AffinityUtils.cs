/*
 * A debug overlay window with buttons that act on the local empire's faction affinities. Draw
 * repeats the window's readiness checks as early returns. It then reads the local empire from the
 * game snapshot and renders sections for culture, military, farmer, merchant and expansionist
 * affinity. Each button posts an order through SandboxManager, and the editor reset orders are
 * addressed to the local empire index. GUI.enabled greys out the actions that the current state
 * rules out, and is set back to true so that later controls respond. DisplayExpansionistAffinity
 * draws the final section from the affinity panel snapshot.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Interop.AI;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Sandbox;
using static Cyrotor.Mercury.UI.Utils;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_AffinityUtils : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        /// <summary>
        /// Cached once the service locator returns it, and stays null until then.
        /// </summary>
        protected IRuntimeService RuntimeService { get; private set; }

        protected override void OnBecomeVisible()
        {
            base.OnBecomeVisible();
        }

        protected override void OnDrawWindowClientArea(int instanceId)
        {
            GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));
            Draw();
            GUILayout.EndVertical();
        }

        private void Draw()
        {
            if (this.RuntimeService == null)
            {
                GUILayout.Label("Waiting for the runtime service...");
                // The lookup happens only on Layout events, once per GUI event cycle.
                if (Event.current.type == EventType.Layout)
                {
                    this.RuntimeService = Services.GetService<IRuntimeService>();
                }
                return;
            }
            if (this.RuntimeService.Runtime == null || !this.RuntimeService.Runtime.HasBeenLoaded)
            {
                GUILayout.Label("Waiting for the runtime...");
                return;
            }
            // This null check must come before the GetType call below, which would throw on a null
            // state.
            if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState == null)
            {
                GUILayout.Label("Waiting for the runtime...");
                return;
            }
            // This is an exact type match, so subclasses of RuntimeState_InGame are rejected.
            if (this.RuntimeService.Runtime.FiniteStateMachine.CurrentState.GetType() != typeof(RuntimeState_InGame))
            {
                GUILayout.Label("Waiting for the runtime state...");
                return;
            }
            if (!Presentation.Presentation.HasBeenStarted)
            {
                GUILayout.Label("Waiting for the presentation...");
                return;
            }

            // The byte empire index is widened to int to select this empire's entry in the
            // EmpireInfo array used by the faction and trade checks.
            byte localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
            EmpireInfo localEmpireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int)localEmpireIndex];

            GUILayout.Label("Culture affinity");
            if (GUILayout.Button("Reset culture affinity cooldown"))
            {
                // Passing the local empire index makes the cooldown reset apply to the player's
                // own empire.
                SandboxManager.PostOrder(new EditorOrderResetCultureAffinityCooldown(), Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
            }

            GUILayout.Label("Military affinity");
            if (GUILayout.Button("Reset raise reservist cooldown"))
            {
                SandboxManager.PostOrder(new EditorOrderResetRaiseReservistCooldown(), Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
            }

            GUI.enabled = true;

            GUILayout.Space(10);
            GUILayout.Label("Farmer Affinity");
            // True only when the faction definition's gameplay orientation is Farmer. It gates the
            // population steal button below.
            bool canHaveMarkets = GameUtils.GetGameplayOrientation(localEmpireInfo.CurrentFactionDefinitionName) == GameplayOrientation.Farmer;
            // While this is false, every control drawn is greyed out and ignores input until it is
            // set back.
            GUI.enabled = canHaveMarkets;
            if (!canHaveMarkets)
            {
                GUILayout.Label("Affinity actions not available.");
            }

            // Stealing population needs an enabled settlement cursor snapshot holding a valid
            // settlement GUID. Without one, a label replaces the button.
            if (!Snapshots.SettlementCursorSnapshot.Enabled || !Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID.IsValid)
            {
                GUILayout.Label("No settlement selected for population steal.");
            }
            else if (GUILayout.Button("Steal population from neighbours."))
            {
                // Unlike the editor orders, this order carries no empire index, only the selected
                // settlement.
                SandboxManager.PostOrder(new OrderStealPopulationWithFarmerAffinity()
                {
                    SettlementGUID = Snapshots.SettlementCursorSnapshot.PresentationData.SettlementGUID,
                });
            }

            // Re-enabled so that the farmer reset works whatever the faction.
            GUI.enabled = true;
            if (GUILayout.Button("Reset farmer affinity"))
            {
                SandboxManager.PostOrder(new EditorOrderResetStealPopulationCooldown(), Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
            }

            GUILayout.Space(10);
            GUILayout.Label("Merchant Affinity");
            if (GUILayout.Button("Unlock active ability cooldown"))
            {
                SandboxManager.PostOrder(new EditorOrderResetMerchantAffinityGauge(), Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
            }

            // This flag check only adds a label. The forward trade list below is drawn either way.
            if ((localEmpireInfo.ExoticAbilityFlags & ExoticAbilityFlags.ProvideTradeToForeignEmpire) == ExoticAbilityFlags.None)
            {
                GUILayout.Label("This empire can't forward trade.");
            }
            // Read by reference from the trade snapshot. A null array and an empty array both mean
            // there are no offers.
            ref readonly AvailableTradeRoadInfo[] roadInfos = ref Interop.Snapshots.TradeAvailableSnapshot.PresentationData.CurrentEmpireAvailableForwardTradeRoads;
            if (roadInfos == null || roadInfos.Length == 0)
            {
                GUILayout.Label("Forward trading no trade available.");
            }
            else
            {
                for (int i = 0; i < roadInfos.Length; i++)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label($"Empire {roadInfos[i].SellerIndex} : {roadInfos[i].Resource}");
                    // An offer with no failure flags gets a Buy button priced from the first
                    // per-path-type entry. Any other offer gets a label showing its flags and that
                    // same cost.
                    if (roadInfos[i].FailureFlags == TradeFailureFlags.None)
                    {
                        if (GUILayout.Button($"Buy ({roadInfos[i].AvailableTradeRoadPathInfoPerPathType[0].TotalCost})") == true)
                        {
                            // The seller index is narrowed to short, so seller 3 is sent as
                            // (short)3, together with the deposit index and the sea path type.
                            SandboxManager.PostOrder(new OrderCreateForwardedTradeRoad()
                            {
                                SellerEmpireIndex = (short)roadInfos[i].SellerIndex,
                                SourceDepositIndex = roadInfos[i].DepositIndex,
                                TradeRoadPathType = TradeRoadPathTypes.Sea,
                            });
                        }
                    }
                    else
                    {
                        GUILayout.Label($"Empires {roadInfos[i].SellerIndex} - {roadInfos[i].FailureFlags} | Cost :{roadInfos[i].AvailableTradeRoadPathInfoPerPathType[0].TotalCost}");
                    }
                    GUILayout.EndHorizontal();
                }
            }
            GUI.enabled = true;

            GUILayout.Space(10);
            DisplayExpansionistAffinity();
        }

        private void DisplayExpansionistAffinity()
        {
            GUILayout.Label("Expansionist Affinity");
            // Read in place from the affinity panel snapshot by readonly reference.
            ref readonly ExpansionistAffinityInfo affinityInfo = ref Interop.Snapshots.AffinityPanelSnapshot.PresentationData.ExpansionistAffinityInfo;
            // For a faction whose expansionist affinity is not active, only the notice is drawn
            // and no button appears.
            if (!affinityInfo.IsCurrentlyActive)
            {
                GUILayout.Label("Not an expansionist faction. Please choose another faction.");
                return;
            }
            // While a steal is already in progress, only the remaining turns are shown and the
            // start button is skipped.
            if (affinityInfo.IsArmyStealingTerritory)
            {
                GUILayout.Label($"You are stealing the territory. Remaining turns={affinityInfo.CurrentTerritoryTurnRemaining}.");
                return;
            }
            // True only when the steal action has no failure flags. It decides both the message
            // and whether the button responds.
            bool canStealTerritory = affinityInfo.ArmyStealTerritory.FailureFlags == AffinityActionFailureFlags.None;
            if (canStealTerritory) GUILayout.Label($"You can steal this territory. Remaining turns={affinityInfo.CurrentTerritoryTurnRemaining}.");
            else GUILayout.Label($"You cannot steal this territory. FailureFlags={affinityInfo.ArmyStealTerritory.FailureFlags}.");
            GUI.enabled = canStealTerritory;
            if (GUILayout.Button($"Start stealing territory (cost={affinityInfo.CurrentTerritoryStartCost})"))
            {
                // The order targets the army that the army cursor snapshot currently holds.
                SandboxManager.PostOrder(new OrderToggleArmyStealTerritoryAction(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID));
            }
            // Restores input for whatever the window draws next.
            GUI.enabled = true;
        }
    }
}
