/*
 * Registers developer cheat actions in builds whose accessibility is below Public. DoStart waits
 * for the action mapping service, activates the cheat mapping context and subscribes four toggle
 * handlers. In online sessions it then switches off any active battle or air strike debug cheats
 * before it registers itself and reports Started. The handlers either flip the local GodMode flag
 * or post sandbox orders, and while GodMode is on, OnUpdate lets the number keys switch the local
 * empire. DoShutdown turns GodMode off, deactivates the mapping context and drops the
 * subscriptions.
 */
using Cyrotor.Framework;
using static Cyrotor.Framework.Application;
using Cyrotor.Framework.Input;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    /// <summary>
    /// The Presentation part for the Cheats.
    /// </summary>
    public class PresentationCheatsController : PresentationController
    {
        #region Actions
        /// <summary>
        /// These subscription handles are kept so that DoShutdown can unsubscribe, and they are
        /// assigned only in builds below Public accessibility.
        /// </summary>
        private ActionSubscriptionID toggleGodMode;

        private ActionSubscriptionID toggleRevealMap;

        private ActionSubscriptionID toggleGiveAllResources;

        private ActionSubscriptionID toggleMeetEverybody;

        private ActionSubscriptionID toggleHelpLayer;
        #endregion

        /// <summary>
        /// Coroutine for starting this Presentation layer.
        /// </summary>
        public override IEnumerator DoStart()
        {
            OnPresentationControllerStarting();

            // Yielding the service wait pauses this coroutine until IActionMappingService is
            // bound.
            yield return Services.DoWaitForBindService<IActionMappingService>();

            if (Cyrotor.Framework.Application.Version.Accessibility < Cyrotor.Framework.Accessibility.Public)
            {
                IActionMappingService actionMappingService = Services.GetService<IActionMappingService>();
                actionMappingService.Activate("Presentation.Cheats", 200, 20);
                // With ActionState.Begin, each handler fires once at the start of its action.
                toggleGodMode = actionMappingService.Subscribe(ToggleGodMode, new StaticString("Presentation.Cheats.ToggleGodMode"), ActionState.Begin);
                toggleRevealMap = actionMappingService.Subscribe(ToggleRevealMap, new StaticString("Presentation.Cheats.ToggleRevealMap"), ActionState.Begin);
                toggleGiveAllResources = actionMappingService.Subscribe(ToggleGiveAllResources, new StaticString("Presentation.Cheats.ToggleGiveAllResources"), ActionState.Begin);
                toggleMeetEverybody = actionMappingService.Subscribe(ToggleMeetEverybody, new StaticString("Presentation.Cheats.ToggleMeetEverybody"), ActionState.Begin);
            }

            yield return Services.DoWaitForBindService<ISessionService>();
            Cyrotor.Mercury.Session.Session session = Services.GetService<ISessionService>().Session as Cyrotor.Mercury.Session.Session;
            // Online sessions get their battle and air strike debug cheats turned off, with a
            // warning, whatever the build accessibility.
            if (session.SessionMode == Cyrotor.Framework.Session.SessionMode.Online)
            {
                if (BattleDebug.IsAnyCheatEnabled())
                {
                    Diagnostics.LogWarning("Battle Cheat detected while SessionMode is Online. Battle Cheats will be deactivated.");
                    BattleDebug.DeactivateCheats();
                }
                if (AirStrikeDebug.IsAnyCheatEnabled())
                {
                    Diagnostics.LogWarning("AirStrike Cheat detected while SessionMode is Online. AirStrike Cheats will be deactivated.");
                    AirStrikeDebug.DeactivateCheats();
                }
            }
            // The static reference is published only after the cheat checks, right before the
            // Started status.
            Presentation.PresentationCheatsController = this;
            OnPresentationControllerStarted();
        }

        /// <summary>
        /// Coroutine for stopping this Presentation layer.
        /// </summary>
        public override IEnumerator DoShutdown()
        {
            Presentation.PresentationCheatsController = null;
            OnPresentationControllerShutdown();
            // Forcing GodMode off stops the empire-switching keys in OnUpdate.
            GodMode.Enabled = false;
            IActionMappingService actionMappingService = Services.GetService<IActionMappingService>();
            actionMappingService.Deactivate("Presentation.Cheats");
            toggleGodMode.Unsubscribe();
            toggleRevealMap.Unsubscribe();
            toggleGiveAllResources.Unsubscribe();
            toggleMeetEverybody.Unsubscribe();

            yield break;
        }

        internal override void OnUpdate()
        {
            // handle switching empires in god mode
            if (GodMode.Enabled)
            {
                // Keys 1 to 9 map to empires 0 to 8, and key 0 maps to the last major empire. For
                // example, with 3 major empires, key 0 selects empire 2, while key 5 gives 4,
                // which fails the range check below.
                for (int keyIndex = 0; keyIndex <= 9; keyIndex++)
                {
                    if (UnityEngine.Input.GetKeyDown(KeyCode.Alpha0 + keyIndex))
                    {
                        int empireIndex = keyIndex - 1;
                        if (empireIndex < 0)
                        {
                            empireIndex = Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires - 1;
                        }

                        // Nothing is sent if the chosen empire is already local or lies outside
                        // the major empire count.
                        if (empireIndex != Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex && empireIndex < Snapshots.GameSnapshot.PresentationData.NumberOfMajorEmpires)
                        {
                            // If no networking service is present, the key press is dropped.
                            var networkingService = Services.GetService<INetworkingService>();
                            if (networkingService != null)
                            {
                                var sender = networkingService.CreateMessageSender();
                                // The empire switch goes out as a local sandbox control message
                                // rather than a posted order.
                                LocalMessage message = new SandboxControlMessage(new ChangeLocalEmpireInstruction(empireIndex));
                                sender.SendLocalMessage(message);
                            }
                        }
                    }
                }
            }
        }

        #region GodMode
        private void ToggleGodMode(ActionDefinition actionDefinition, ActionState actionState)
        {
            GodMode.Enabled = !GodMode.Enabled;
        }
        #endregion

        #region RevealMap
        private void ToggleRevealMap(ActionDefinition actionDefinition, ActionState actionState)
        {
            // Posts the opposite of the fog-of-war state read from the presentation snapshot, so
            // the order disables fog when the snapshot shows it enabled.
            SandboxManager.PostOrder(new OrderEnableFogOfWar
            {
                Enable = !Snapshots.GameSnapshot.PresentationData.IsGameplayFogOfWarEnabled
            });
        }
        #endregion

        #region Resources
        private void ToggleGiveAllResources(ActionDefinition actionDefinition, ActionState actionState)
        {
            // The local empire's HasAnyGodResources flag decides whether resources are taken back
            // or granted.
            if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.HasAnyGodResources)
            {
                SandboxManager.PostOrder(new OrderGiveGodResource
                {
                    ResourceType = Cyrotor.Mercury.Data.Simulation.ResourceType.InfluenceGeneration,
                    GiveGodAccess = false,
                });

                // Zeroes the stocks by posting gains equal to minus the current money and
                // influence stocks, each cast to int.
                EmpireInfo empireInfo = Snapshots.GameSnapshot.PresentationData.EmpireInfo[Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex];

                SandboxManager.PostOrder(new OrderGainMoney()
                {
                    Gain = -(int)empireInfo.MoneyStock,
                });
                SandboxManager.PostOrder(new OrderGainInfluence()
                {
                    Gain = -(int)empireInfo.InfluenceStock,
                });
            }
            else
            {
                // Grants god access with a quantity of 100 plus fixed money and influence gains of
                // 999999.
                SandboxManager.PostOrder(new OrderGiveGodResource
                {
                    ResourceType = Cyrotor.Mercury.Data.Simulation.ResourceType.InfluenceGeneration,
                    GiveGodAccess = true,
                    QuantityOfAccess = 100,
                });

                SandboxManager.PostOrder(new OrderGainMoney()
                {
                    Gain = 999999,
                });
                SandboxManager.PostOrder(new OrderGainInfluence()
                {
                    Gain = 999999,
                });
            }
        }
        #endregion

        #region MeetEverybody
        private void ToggleMeetEverybody(ActionDefinition actionDefinition, ActionState actionState)
        {
            // The order names the local empire as the one that meets every other empire.
            byte empireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;

            EditorOrderMeetEverybody order = new EditorOrderMeetEverybody { EmpireIndex = empireIndex };
            SandboxManager.PostOrder(order);
        }
        #endregion

        #region HelpLayer
        /// <summary>
        /// Flips the help layer window's visibility based on its current Shown state.
        /// </summary>
        private void ToggleHelpLayer(ActionDefinition actionDefinition, ActionState actionState)
        {
            WindowsUtils.UpdateWindowVisibility<HelpLayerScreen>(!WindowsUtils.GetWindow<HelpLayerScreen>().Shown);
        }
        #endregion
    }
}
