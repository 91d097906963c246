/*
 * Keeps the army screen's action strip in step with the selected army and turns player input into
 * cursor changes or simulation orders. Refresh reads each action's ArmyActionInfo from the army
 * cursor snapshot and the army's row from the game snapshot. It then sets each widget's
 * visibility, interactivity, toggle state, failure text and feedback appendices. Input arrives two
 * ways: widget events wired in PostLoad, and static shortcut handlers that find the panel through
 * IsPanelValidToTriggerShortcut. Both either switch the presentation cursor to a targeting mode or
 * post an order through SandboxManager. The panel expects PostLoad, then Bind and Unbind around
 * each display, then PreUnload; currentArmyGUID detects army switches between refreshes.
 */
using System.Collections;
using Cyrotor.Extensions;
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Game;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Its serialized fields are widget references assigned in the Unity inspector, and the Header
    /// attributes group them into the move row, the first and second action lines and the
    /// right-hand posture toggles. Posture changes (sleep, sleep until healed, skip one turn) all
    /// go through the SendAwakeStateOrder coroutine. The other actions either open a targeting
    /// cursor or post an order directly.
    /// </summary>
    public class ArmyScreen_ArmyActionsPanel : UIPanel
    {
        /// <summary>
        /// Container for the collapsible part of the panel. RefreshExpandToggle reads its Shown
        /// flag to choose the expand toggle's state, tooltip and the separator's visibility.
        /// </summary>
        [SerializeField]
        private UIShowable armyActionsShowable;

        [SerializeField]
        private UIToggle expandToggle;

        [SerializeField]
        private UITooltip expandToggleTooltip;

        /// <summary>
        /// Made visible only while the actions container is not shown; RefreshExpandToggle sets it.
        /// </summary>
        [SerializeField]
        private UITransform emptySeparator;

        [Header("Move and Auto Explore")]
        [SerializeField]
        private ArmyActionItem_Button moveToButton;

        /// <summary>
        /// Receives speed times movement ratio, formatted without rounding, and is tinted with the
        /// debug colour while infiniteMovementRatioToggled is set.
        /// </summary>
        [SerializeField]
        private UILabel currentMovementLabel;

        /// <summary>
        /// Receives the army's full speed through the localized max-speed format, tinted the same
        /// way as the current-movement label in debug mode.
        /// </summary>
        [SerializeField]
        private UILabel maxMovementLabel;

        [SerializeField]
        private ArmyActionItem_ToggleWithSlider autoExploreToggle;

        /// <summary>
        /// Acts only when GodMode.Enabled is true; see MoveDebugButton_LeftClick.
        /// </summary>
        [SerializeField]
        private UIButton moveDebugButton;

        /// <summary>
        /// Style tag listener for the two movement labels; it gets the Inactive tag when no
        /// movement is left. Reload is called in PostLoad and Unload in PreUnload.
        /// </summary>
        [SerializeField]
        private StyleAdditionalTagListeners moveLabelsStyleTagsListeners;

        [Header("First line")]
        [SerializeField]
        private ArmyActionItem_Button attackButton;

        [SerializeField]
        private ArmyActionItem_Button bombardButton;

        [SerializeField]
        private ArmyActionItem_Button useAirportButton;

        [Header("Second line")]
        [SerializeField]
        private UITransform claimTerritoryButtonGroup;

        [SerializeField]
        private ArmyActionItem_Button claimTerritoryButton;

        [SerializeField]
        private ArmyActionItem_Toggle ransackToggle;

        [SerializeField]
        private ArmyActionItem_Toggle cutForestToggle;

        /// <summary>
        /// Bound to FoundCityWithSetler. Its click and the claim territory shortcut open the
        /// settlement placement cursor in AdvancedCity mode.
        /// </summary>
        [SerializeField]
        private ArmyActionItem_Button foundCityWithSettlerButton;

        [Header("Right Actions")]
        [SerializeField]
        private ArmyActionItem_Toggle sleepUntilHealedToggle;

        [SerializeField]
        private ArmyActionItem_Toggle skipOneTurnToggle;

        [SerializeField]
        private ArmyActionItem_Toggle sleepToggle;

        /// <summary>
        /// Fetched in PostLoad and cleared in PreUnload. SendAwakeStateOrder reads
        /// ActivateNextArmyFocus from it after a posture order is processed.
        /// </summary>
        private IGameplaySettingsService gameplaySettingsService;
        /// <summary>
        /// Number of filled entries in workingSelectedUnits, written by FillSelectedUnits in
        /// TriggerMoveTo and passed on to the move cursor.
        /// </summary>
        private int workingSelectedUnitCount;
        /// <summary>
        /// Debug flag: Shift-click on moveDebugButton sets it and Ctrl-click clears it. While it is
        /// set, Refresh posts an order that puts the movement ratio back to 1 whenever it drops
        /// below one. The labels are tinted, and the Inactive style is held off. Unbind and an army
        /// change reset it to false.
        /// </summary>
        private bool infiniteMovementRatioToggled;

        /// <summary>
        /// Move shortcut. It returns unless the panel passes the shared gate and the Move action
        /// has no failure flags at all. It then does what a click on the move button does, which
        /// includes leaving the move cursor if it is already open.
        /// </summary>
        [Cyrotor.Mercury.Presentation.PresentationShortcut(PresentationGameShortcut.ShortcutMoveArmy, "Presentation.Game.{0}")]
        private static void ShortcutMoveArmy()
        {
            ArmyScreen_ArmyActionsPanel actionPanel;
            if (!IsPanelValidToTriggerShortcut(out actionPanel))
                return;

            // Taken by ref because GetActionInfo returns a reference into the cursor snapshot's
            // action table.
            ref ArmyActionInfo moveArmyActionInfo = ref Snapshots.ArmyCursorSnapshot.PresentationData.GetActionInfo(ArmyActionType.Move);
            // Stricter than the button: RefreshMoveArmyAction keeps the button interactive when
            // NotTurn is the only flag, but this shortcut still refuses it.
            if (moveArmyActionInfo.FailureFlags != ArmyActionFailureFlags.None)
                return;

            actionPanel.TriggerMoveTo();
        }

        /// <summary>
        /// One shortcut serves three settle actions: CreateCamp, SettleCapital and
        /// FoundCityWithSetler. It proceeds when any one of them has no failure flags, and it opens
        /// the settlement placement cursor with the most advanced settle type that is available.
        /// </summary>
        [Cyrotor.Mercury.Presentation.PresentationShortcut(PresentationGameShortcut.ShortcutArmyClaimTerritory, "Presentation.Game.{0}")]
        private static void ShortcutArmyClaimTerritory()
        {
            ArmyScreen_ArmyActionsPanel actionPanel;
            if (!IsPanelValidToTriggerShortcut(out actionPanel))
                return;

            var snapshot = Snapshots.ArmyCursorSnapshot.PresentationData;
            ref ArmyActionInfo createCampInfo = ref snapshot.GetActionInfo(ArmyActionType.CreateCamp);
            ref ArmyActionInfo settleCapitalInfo = ref snapshot.GetActionInfo(ArmyActionType.SettleCapital);
            ref ArmyActionInfo foundCityWithSettlerInfo = ref snapshot.GetActionInfo(ArmyActionType.FoundCityWithSetler);
            // Returns only when all three actions fail; a single usable action is enough to
            // continue.
            if (createCampInfo.FailureFlags != ArmyActionFailureFlags.None
                && settleCapitalInfo.FailureFlags != ArmyActionFailureFlags.None
                && foundCityWithSettlerInfo.FailureFlags != ArmyActionFailureFlags.None)
                return;

            // The placement cursor is opened only when the current cursor is an ArmyCursor; with
            // any other cursor the shortcut does nothing after passing the checks above.
            if ((Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as ArmyCursor) is ArmyCursor armyCursor)
            {
                // Settle type priority: AdvancedCity if the settler action has no failures, else
                // FirstCity if SettleCapital has none, else Camp. For example, if
                // FoundCityWithSetler has failures and SettleCapital has none, the result is
                // FirstCity. The Camp fallback plays no button sound.
                SettlementPlacementCursor.SettleType settleType = SettlementPlacementCursor.SettleType.Camp;

                if (foundCityWithSettlerInfo.FailureFlags == ArmyActionFailureFlags.None)
                {
                    settleType = SettlementPlacementCursor.SettleType.AdvancedCity;

                    // Plays the left-click sound of the matching button so the shortcut sounds
                    // like a click. The discard drops the result of TryTriggerAudioEvent.
                    _ = actionPanel.foundCityWithSettlerButton.Button.TryTriggerAudioEvent(InteractivityEventIdentifiers.LeftClick);
                }
                else if (settleCapitalInfo.FailureFlags == ArmyActionFailureFlags.None)
                {
                    settleType = SettlementPlacementCursor.SettleType.FirstCity;

                    _ = actionPanel.claimTerritoryButton.Button.TryTriggerAudioEvent(InteractivityEventIdentifiers.LeftClick);
                }

                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSettlementPlacementCursor(armyCursor.EntityGUID, settleType);
            }
        }

        /// <summary>
        /// Proceeds if either an army attack or a settlement attack has no failures, the same
        /// either-or test RefreshAttackActions makes by ANDing the flags. Unlike
        /// AttackButton_LeftClick, it always opens the attack cursor and does not back out of an
        /// open one or call UnselectAll.
        /// </summary>
        [Cyrotor.Mercury.Presentation.PresentationShortcut(PresentationGameShortcut.ShortcutArmyAttack, "Presentation.Game.{0}")]
        private static void ShortcutArmyAttack()
        {
            ArmyScreen_ArmyActionsPanel actionPanel;
            if (!IsPanelValidToTriggerShortcut(out actionPanel))
                return;

            var snapshot = Snapshots.ArmyCursorSnapshot.PresentationData;
            ref ArmyActionInfo attackArmyInfo = ref snapshot.GetActionInfo(ArmyActionType.AttackArmy);
            ref ArmyActionInfo attackSettlementInfo = ref snapshot.GetActionInfo(ArmyActionType.AttackSettlement);
            if (attackArmyInfo.FailureFlags != ArmyActionFailureFlags.None
                && attackSettlementInfo.FailureFlags != ArmyActionFailureFlags.None)
                return;

            Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToArmyAttackCursor(snapshot.EntityGUID);
            _ = actionPanel.attackButton.Button.TryTriggerAudioEvent(InteractivityEventIdentifiers.LeftClick);
        }

        /// <summary>
        /// Toggles ransack from the army's current ArmyState rather than from the widget. An army
        /// that is not ransacking goes into the ransack target cursor; a ransacking army gets
        /// ToggleRansack(false), which posts the stop order. The sound follows the direction of the
        /// switch.
        /// </summary>
        [Cyrotor.Mercury.Presentation.PresentationShortcut(PresentationGameShortcut.ShortcutArmyRansack, "Presentation.Game.{0}")]
        private static void ShortcutArmyRansack()
        {
            ArmyScreen_ArmyActionsPanel actionPanel;
            if (!IsPanelValidToTriggerShortcut(out actionPanel))
                return;

            ref ArmyActionInfo ransackArmyActionInfo = ref Snapshots.ArmyCursorSnapshot.PresentationData.GetActionInfo(ArmyActionType.Ransack);
            if (ransackArmyActionInfo.FailureFlags != ArmyActionFailureFlags.None)
                return;

            // ArmyInfoIndex links the cursor snapshot to this army's row in the game snapshot's
            // ArmyInfo table; Refresh uses the same lookup.
            var armyInfoIndex = Snapshots.ArmyCursorSnapshot.PresentationData.ArmyInfoIndex;
            var armyInfo = Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyInfoIndex];
            bool armyIsRansaking = armyInfo.ArmyState == ArmyState.Ransacking;

            actionPanel.ToggleRansack(!armyIsRansaking);
            _ = actionPanel.ransackToggle.Toggle.TryTriggerAudioEvent(armyIsRansaking ? InteractivityEventIdentifiers.SwitchOff : InteractivityEventIdentifiers.SwitchOn);
        }

        /// <summary>
        /// Same pattern as the ransack shortcut: ArmyState.CuttingForest decides whether
        /// ToggleCutForest starts the target cursor or posts the stop order.
        /// </summary>
        [Cyrotor.Mercury.Presentation.PresentationShortcut(PresentationGameShortcut.ShortcutArmyCutForest, "Presentation.Game.{0}")]
        private static void ShortcutArmyCutForest()
        {
            ArmyScreen_ArmyActionsPanel actionPanel;
            if (!IsPanelValidToTriggerShortcut(out actionPanel))
                return;

            ref ArmyActionInfo cutForestArmyActionInfo = ref Snapshots.ArmyCursorSnapshot.PresentationData.GetActionInfo(ArmyActionType.CutForest);
            if (cutForestArmyActionInfo.FailureFlags != ArmyActionFailureFlags.None)
                return;

            var armyInfoIndex = Snapshots.ArmyCursorSnapshot.PresentationData.ArmyInfoIndex;
            var armyInfo = Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyInfoIndex];
            bool armyIsCuttingForest = armyInfo.ArmyState == ArmyState.CuttingForest;

            actionPanel.ToggleCutForest(!armyIsCuttingForest);
            _ = actionPanel.cutForestToggle.Toggle.TryTriggerAudioEvent(armyIsCuttingForest ? InteractivityEventIdentifiers.SwitchOff : InteractivityEventIdentifiers.SwitchOn);
        }

        /// <summary>
        /// Flips between SleepUntilHealed and Awoken based on the cursor snapshot's AwakeState. It
        /// sends the order through the same coroutine the toggle uses. Because this method is
        /// static, the coroutine is started with actionPanel as its owner.
        /// </summary>
        [Cyrotor.Mercury.Presentation.PresentationShortcut(PresentationGameShortcut.ShortcutToggleArmySleepUntilHealed, "Presentation.Game.{0}")]
        private static void ShortCutToggleArmySleepUntilHealed()
        {
            ArmyScreen_ArmyActionsPanel actionPanel;
            if (!IsPanelValidToTriggerShortcut(out actionPanel))
                return;

            var snapshot = Snapshots.ArmyCursorSnapshot.PresentationData;
            ref ArmyActionInfo sleepUntilHealedArmyActionInfo = ref snapshot.GetActionInfo(ArmyActionType.SleepUntilHealed);
            if (sleepUntilHealedArmyActionInfo.FailureFlags != ArmyActionFailureFlags.None)
                return;

            bool isAsleepUntilHealed = snapshot.AwakeState == AwakeState.SleepUntilHealed;

            // For example, an army already in SleepUntilHealed is sent Awoken; an army in Asleep
            // or SkipOneTurn is sent SleepUntilHealed, which replaces that posture.
            AwakeState nextState = isAsleepUntilHealed ? AwakeState.Awoken : AwakeState.SleepUntilHealed;

            Cyrotor.Mercury.Presentation.Presentation.PresentationCoroutineController.StartCoroutine<AwakeState>(actionPanel, actionPanel.SendAwakeStateOrder, nextState);

            _ = actionPanel.sleepUntilHealedToggle.Toggle.TryTriggerAudioEvent(isAsleepUntilHealed ? InteractivityEventIdentifiers.SwitchOff : InteractivityEventIdentifiers.SwitchOn);
        }

        /// <summary>
        /// Same flip as the sleep-until-healed shortcut, between Asleep and Awoken.
        /// </summary>
        [Cyrotor.Mercury.Presentation.PresentationShortcut(PresentationGameShortcut.ShortcutToggleArmySleep, "Presentation.Game.{0}")]
        private static void ShortcutToggleArmySleep()
        {
            ArmyScreen_ArmyActionsPanel actionPanel;
            if (!IsPanelValidToTriggerShortcut(out actionPanel))
                return;

            var snapshot = Snapshots.ArmyCursorSnapshot.PresentationData;
            ref ArmyActionInfo sleepArmyActionInfo = ref snapshot.GetActionInfo(ArmyActionType.Sleep);
            if (sleepArmyActionInfo.FailureFlags != ArmyActionFailureFlags.None)
                return;

            bool isAsleep = snapshot.AwakeState == AwakeState.Asleep;

            AwakeState nextState = isAsleep ? AwakeState.Awoken : AwakeState.Asleep;

            Cyrotor.Mercury.Presentation.Presentation.PresentationCoroutineController.StartCoroutine<AwakeState>(actionPanel, actionPanel.SendAwakeStateOrder, nextState);

            _ = actionPanel.sleepToggle.Toggle.TryTriggerAudioEvent(isAsleep ? InteractivityEventIdentifiers.SwitchOff : InteractivityEventIdentifiers.SwitchOn);
        }

        /// <summary>
        /// Same flip, between SkipOneTurn and Awoken.
        /// </summary>
        [Cyrotor.Mercury.Presentation.PresentationShortcut(PresentationGameShortcut.ShortcutToggleArmySkipOneTurn, "Presentation.Game.{0}")]
        private static void ShortcutToggleSkipOneTurn()
        {
            ArmyScreen_ArmyActionsPanel actionPanel;
            if (!IsPanelValidToTriggerShortcut(out actionPanel))
                return;

            var snapshot = Snapshots.ArmyCursorSnapshot.PresentationData;
            ref ArmyActionInfo sleepArmyActionInfo = ref snapshot.GetActionInfo(ArmyActionType.SkipOneTurn);
            if (sleepArmyActionInfo.FailureFlags != ArmyActionFailureFlags.None)
                return;

            bool isSkipOneTurn = snapshot.AwakeState == AwakeState.SkipOneTurn;

            AwakeState nextState = isSkipOneTurn ? AwakeState.Awoken : AwakeState.SkipOneTurn;

            Cyrotor.Mercury.Presentation.Presentation.PresentationCoroutineController.StartCoroutine<AwakeState>(actionPanel, actionPanel.SendAwakeStateOrder, nextState);

            _ = actionPanel.skipOneTurnToggle.Toggle.TryTriggerAudioEvent(isSkipOneTurn ? InteractivityEventIdentifiers.SwitchOff : InteractivityEventIdentifiers.SwitchOn);
        }

        /// <summary>
        /// Inverts the cursor snapshot's AutoExplore flag, sets the toggle widget to the new value,
        /// and posts OrderToggleAutoExplore with that value.
        /// </summary>
        [Cyrotor.Mercury.Presentation.PresentationShortcut(PresentationGameShortcut.ShortcutToggleArmyAutoExplore, "Presentation.Game.{0}")]
        private static void ShortcutToggleArmyAutoExplore()
        {
            ArmyScreen_ArmyActionsPanel actionPanel;
            if (!IsPanelValidToTriggerShortcut(out actionPanel))
                return;

            var snapshot = Snapshots.ArmyCursorSnapshot.PresentationData;
            ref ArmyActionInfo toggleAutoExploreArmyActionInfo = ref snapshot.GetActionInfo(ArmyActionType.ToggleAutoExplore);
            if (toggleAutoExploreArmyActionInfo.FailureFlags != ArmyActionFailureFlags.None)
                return;

            bool autoExplore = snapshot.AutoExplore;

            actionPanel.autoExploreToggle.SetState(!autoExplore);

            _ = actionPanel.skipOneTurnToggle.Toggle.TryTriggerAudioEvent(autoExplore ? InteractivityEventIdentifiers.SwitchOff : InteractivityEventIdentifiers.SwitchOn);

            actionPanel.ToggleAutoExplore(!autoExplore);
        }

        /// <summary>
        /// Shared gate for every shortcut: the ArmyScreen window and its action panel must both be
        /// shown, and the UI must not be locked by end of turn. The out value is null only when the
        /// screen is hidden. Once the screen check passes it already holds the panel, so callers
        /// must rely on the return value and not on a null test.
        /// </summary>
        private static bool IsPanelValidToTriggerShortcut(out ArmyScreen_ArmyActionsPanel actionPanel)
        {
            actionPanel = null;

            var screen = WindowsUtils.GetWindow<ArmyScreen>();
            if (!screen.Shown)
                return false;

            actionPanel = screen.ArmyActionPanel;

            if (!screen.ArmyActionPanel.Shown)
                return false;

            if (Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn)
                return false;

            return true;
        }

        /// <summary>
        /// Flags passed to Bind as hidingFailureFlags for the bombard and cut forest widgets; the
        /// three sets below add to it.
        /// </summary>
        private static readonly ArmyActionFailureFlags DefaultHidingFailureFlags = ArmyActionFailureFlags_Part1.NotActionableByCurrentEmpire
                                                                                 | ArmyActionFailureFlags_Part1.Owned;

        /// <summary>
        /// Used for the camp button; it also hides the button when TileNotVisible is set.
        /// </summary>
        private static readonly ArmyActionFailureFlags ClaimTerritoryHidingFailureFlags = DefaultHidingFailureFlags
                                                                                        | ArmyActionFailureFlags_Part1.TileNotVisible;

        /// <summary>
        /// Used for the settler founding button; it also hides the button on TileNotVisible,
        /// NotNomadic or TooManySettlements.
        /// </summary>
        private static readonly ArmyActionFailureFlags FoundCityWithSettlerHidingFailureFlags = DefaultHidingFailureFlags
                                                                                              | ArmyActionFailureFlags_Part1.TileNotVisible
                                                                                              | ArmyActionFailureFlags_Part1.NotNomadic
                                                                                              | ArmyActionFailureFlags_Part1.TooManySettlements;

        /// <summary>
        /// Used for the airport button; it also hides the button on MissingResources.
        /// </summary>
        private static readonly ArmyActionFailureFlags UseAirportHidingFailureFlags = DefaultHidingFailureFlags
                                                                                      | ArmyActionFailureFlags_Part1.MissingResources;

        /// <summary>
        /// Subscribes every widget event and caches the gameplay settings service. PreUnload
        /// removes exactly the same set of handlers, so a handler added here needs a matching
        /// removal there, or the widget keeps a reference to this panel.
        /// </summary>
        public void PostLoad(IMilitaryForceScreen armyScreen)
        {
            this.expandToggle.Switch += this.ExpandToggle_Switch;
            this.moveToButton.LeftClick += this.MoveToButton_LeftClick;
            this.moveDebugButton.LeftClick += this.MoveDebugButton_LeftClick;

            this.autoExploreToggle.Switch += this.AutoExploreToggle_Switch;

            this.attackButton.LeftClick += this.AttackButton_LeftClick;

            this.bombardButton.LeftClick += this.BombardButton_LeftClick;

            this.useAirportButton.LeftClick += this.UseAirportButton_LeftClick;

            this.claimTerritoryButton.LeftClick += this.ClaimTerritoryButton_LeftClick;
            this.ransackToggle.Switch += this.RansackToggle_Switch;
            this.cutForestToggle.Switch += this.CutForestButton_Switch;
            this.foundCityWithSettlerButton.LeftClick += this.FoundCityWithSettler_LeftClick;

            this.sleepUntilHealedToggle.Switch += this.SleepUntilHealedToggle_Switch;
            this.skipOneTurnToggle.Switch += this.SkipOneTurnToggle_Switch;
            this.sleepToggle.Switch += this.SleepToggle_Switch;

            this.gameplaySettingsService = Services.GetService<IGameplaySettingsService>();

            this.moveLabelsStyleTagsListeners.Reload();
        }

        /// <summary>
        /// Mirror of PostLoad: removes each handler, drops the service reference and unloads the
        /// style listeners.
        /// </summary>
        public void PreUnload()
        {
            this.expandToggle.Switch -= this.ExpandToggle_Switch;
            this.moveToButton.LeftClick -= this.MoveToButton_LeftClick;
            this.moveDebugButton.LeftClick -= this.MoveDebugButton_LeftClick;

            this.autoExploreToggle.Switch -= this.AutoExploreToggle_Switch;

            this.attackButton.LeftClick -= this.AttackButton_LeftClick;

            this.bombardButton.LeftClick -= this.BombardButton_LeftClick;

            this.useAirportButton.LeftClick -= this.UseAirportButton_LeftClick;

            this.claimTerritoryButton.LeftClick -= this.ClaimTerritoryButton_LeftClick;
            this.ransackToggle.Switch -= this.RansackToggle_Switch;
            this.cutForestToggle.Switch -= this.CutForestButton_Switch;
            this.foundCityWithSettlerButton.LeftClick -= this.FoundCityWithSettler_LeftClick;

            this.sleepUntilHealedToggle.Switch -= this.SleepUntilHealedToggle_Switch;
            this.skipOneTurnToggle.Switch -= this.SkipOneTurnToggle_Switch;
            this.sleepToggle.Switch -= this.SleepToggle_Switch;

            this.gameplaySettingsService = null;

            this.moveLabelsStyleTagsListeners.Unload();
        }

        /// <summary>
        /// Gives each widget its ArmyActionType, tooltip autofill mode and, where needed, its
        /// hiding flags. It then shows the actions container, syncs the expand toggle and
        /// subscribes to end-of-turn lock changes. attackButton is bound only to AttackArmy, though
        /// Refresh feeds it flags merged with AttackSettlement. claimTerritoryButton is bound to
        /// CreateCamp, and SettleCapital has no widget of its own.
        /// </summary>
        public void Bind()
        {
            this.moveToButton.Bind(ArmyActionType.Move, ActionItemTooltipAutoFill.All);
            this.autoExploreToggle.Bind(ArmyActionType.ToggleAutoExplore, ActionItemTooltipAutoFill.All);

            this.attackButton.Bind(ArmyActionType.AttackArmy, ActionItemTooltipAutoFill.All);

            this.bombardButton.Bind(ArmyActionType.Bombard, ActionItemTooltipAutoFill.All, hidingFailureFlags: ArmyScreen_ArmyActionsPanel.DefaultHidingFailureFlags);

            // Airport and camp use the ActionControlsWithCosts tooltip layout; their Refresh
            // methods fill in resource and cost fields on TooltipTarget.
            this.useAirportButton.Bind(ArmyActionType.UseAirport, TooltipUtils.ActionControlsWithCosts, ActionItemTooltipAutoFill.All, hidingFailureFlags: ArmyScreen_ArmyActionsPanel.UseAirportHidingFailureFlags);
            this.claimTerritoryButton.Bind(ArmyActionType.CreateCamp, TooltipUtils.ActionControlsWithCosts, ActionItemTooltipAutoFill.All, hidingFailureFlags: ArmyScreen_ArmyActionsPanel.ClaimTerritoryHidingFailureFlags);

            this.ransackToggle.Bind(ArmyActionType.Ransack, ActionItemTooltipAutoFill.All);
            // Only the Title is autofilled for cut forest, and RefreshCutForestAction writes the
            // Description in both of its states.
            this.cutForestToggle.Bind(ArmyActionType.CutForest, ActionItemTooltipAutoFill.Title, hidingFailureFlags: ArmyScreen_ArmyActionsPanel.DefaultHidingFailureFlags);
            this.foundCityWithSettlerButton.Bind(ArmyActionType.FoundCityWithSetler, ActionItemTooltipAutoFill.All, hidingFailureFlags: ArmyScreen_ArmyActionsPanel.FoundCityWithSettlerHidingFailureFlags);

            this.sleepUntilHealedToggle.Bind(ArmyActionType.SleepUntilHealed, ActionItemTooltipAutoFill.All);
            this.skipOneTurnToggle.Bind(ArmyActionType.SkipOneTurn, ActionItemTooltipAutoFill.All);
            this.sleepToggle.Bind(ArmyActionType.Sleep, ActionItemTooltipAutoFill.All);

            this.armyActionsShowable.Show(true);
            this.RefreshExpandToggle();

            // Subscribed only while the panel is bound; Unbind removes the handler before anything
            // else.
            Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.UILockedByEndTurnChange += this.PresentationUIController_UILockedByEndTurnChange;
        }

        /// <summary>
        /// Reverses Bind and resets per-army state. currentArmyGUID goes back to Zero, so the first
        /// Refresh after the next Bind treats any army with a non-zero GUID as newly selected.
        /// </summary>
        public void Unbind()
        {
            Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.UILockedByEndTurnChange -= this.PresentationUIController_UILockedByEndTurnChange;

            this.moveToButton.Unbind();
            this.autoExploreToggle.Unbind();
            this.attackButton.Unbind();
            this.bombardButton.Unbind();
            this.useAirportButton.Unbind();
            this.claimTerritoryButton.Unbind();
            this.ransackToggle.Unbind();
            this.cutForestToggle.Unbind();
            this.foundCityWithSettlerButton.Unbind();
            this.sleepUntilHealedToggle.Unbind();
            this.skipOneTurnToggle.Unbind();
            this.sleepToggle.Unbind();

            this.infiniteMovementRatioToggled = false;

            this.currentArmyGUID = SimulationEntityGUID.Zero;
        }

        /// <summary>
        /// Rebuilds every widget from the current snapshots. When the snapshot's army differs from
        /// currentArmyGUID, it calls Show on the container, resyncs the expand toggle, records the
        /// new army and clears the debug movement flag. It also makes the auto explore toggle
        /// change state instantly. Each RefreshXxx then receives the relevant ArmyActionInfo by
        /// reference.
        /// </summary>
        protected override void Refresh()
        {
            base.Refresh();

            var snapshot = Snapshots.ArmyCursorSnapshot.PresentationData;

            bool forceInstant = false;
            if (currentArmyGUID != snapshot.EntityGUID)
            {
                this.armyActionsShowable.Show(false);
                this.RefreshExpandToggle();
                this.currentArmyGUID = snapshot.EntityGUID;

                this.infiniteMovementRatioToggled = false;

                forceInstant = true;
            }

            var armyInfoIndex = Snapshots.ArmyCursorSnapshot.PresentationData.ArmyInfoIndex;
            // Reference into the game snapshot's ArmyInfo table, shared by the ransack, cut forest
            // and posture refreshes so they read the same row.
            ref var armyInfo = ref Snapshots.GameSnapshot.PresentationData.ArmyInfo.Data[armyInfoIndex];

            this.RefreshMoveArmyAction(ref snapshot.GetActionInfo(ArmyActionType.Move));
            this.RefreshAutoExploreAction(ref snapshot.GetActionInfo(ArmyActionType.ToggleAutoExplore), forceInstant);
            // Both attack infos are passed, because one button represents army and settlement
            // attacks together.
            this.RefreshAttackActions(ref snapshot.GetActionInfo(ArmyActionType.AttackArmy), ref snapshot.GetActionInfo(ArmyActionType.AttackSettlement));

            this.RefreshBombardAction(ref snapshot.GetActionInfo(ArmyActionType.Bombard));

            this.RefreshUseAirportAction(ref snapshot.GetActionInfo(ArmyActionType.UseAirport));

            // One button row serves camp creation and settler founding, and the shortcut also
            // relies on SettleCapital, so all three infos are passed together.
            this.RefreshClaimTerritoryActions(ref snapshot.GetActionInfo(ArmyActionType.CreateCamp), ref snapshot.GetActionInfo(ArmyActionType.SettleCapital), ref snapshot.GetActionInfo(ArmyActionType.FoundCityWithSetler));
            this.RefreshRansackAction(ref snapshot.GetActionInfo(ArmyActionType.Ransack), ref armyInfo);
            this.RefreshCutForestAction(ref snapshot.GetActionInfo(ArmyActionType.CutForest), ref armyInfo, ref Snapshots.ArmyCursorSnapshot.PresentationData.CutForestInfo);

            this.RefreshSkipTurnAction(ref snapshot.GetActionInfo(ArmyActionType.SkipOneTurn), ref armyInfo);

            this.RefreshSleepUntilHealedAction(ref snapshot.GetActionInfo(ArmyActionType.SleepUntilHealed), ref armyInfo);
            this.RefreshSleepAction(ref snapshot.GetActionInfo(ArmyActionType.Sleep), ref armyInfo);

            // While the end-of-turn lock is on, the whole container stops taking input.
            // PresentationUIController_UILockedByEndTurnChange marks the panel dirty so this line
            // is evaluated again.
            this.armyActionsShowable.UITransform.InteractiveSelf = !Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn;

            // Debug mode: as soon as a move leaves the ratio below FixedPoint.One, an order puts
            // it back to 1.0, so moves do not drain the army's movement. The check runs on every
            // refresh while the flag is set.
            if (this.infiniteMovementRatioToggled && snapshot.MovementRatio < FixedPoint.One)
            {
                SandboxManager.PostOrder(new OrderChangeMovementRatio(snapshot.EntityGUID, 1.0f));
            }

            Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow(false);
        }

        /// <summary>
        /// Reads only the container's Shown flag. When it is shown, the toggle is on, the tooltip
        /// offers to reduce and the separator is hidden. When it is not shown, the toggle is off,
        /// the tooltip offers to expand and the separator is visible.
        /// </summary>
        private void RefreshExpandToggle()
        {
            bool reducing = this.armyActionsShowable.Shown;
            this.expandToggleTooltip.Message = reducing ? "%ArmyScreenArmyActionReduceTitle" : "%ArmyScreenArmyActionExpandTitle";
            this.expandToggle.State = reducing;

            this.emptySeparator.UITransform.VisibleSelf = !reducing;
        }

        /// <summary>
        /// Returns early when UpdateVisibility reports the button hidden. Otherwise it sets
        /// interactivity, failure text and activation feedback, then works out remaining movement
        /// for the circular gauge and the two labels from speed and movement ratio.
        /// </summary>
        private void RefreshMoveArmyAction(ref ArmyActionInfo moveArmyActionInfo)
        {
            if (!this.moveToButton.UpdateVisibility(moveArmyActionInfo.ArmyAction, moveArmyActionInfo.FailureFlags, ref moveArmyActionInfo.ActionUnlockInfo))
                return;

            var armyCursorSnapshot = Snapshots.ArmyCursorSnapshot.PresentationData;

            // NotTurn on its own keeps the button usable during an opponent's turn. Any other
            // flag, or NotTurn combined with another flag, fails the equality test and disables
            // it.
            bool validArmyActionInfo = moveArmyActionInfo.FailureFlags == ArmyActionFailureFlags.None
                                    || moveArmyActionInfo.FailureFlags == ArmyActionFailureFlags_Part1.NotTurn; // Still valid during opponent turn

            this.moveToButton.SetInteractive(validArmyActionInfo);
            this.moveToButton.SetFailures(ref moveArmyActionInfo.FailureFlags, ref moveArmyActionInfo.ActionUnlockInfo);
            this.moveToButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(armyCursorSnapshot.AutoExplore);
            this.moveToButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyMoveCursor);

            // Naval speed replaces land speed only when the NavalMovement flag is set.
            var armySpeed = armyCursorSnapshot.LandSpeed;
            if ((armyCursorSnapshot.Flags & ArmyFlags.NavalMovement) == ArmyFlags.NavalMovement)
            {
                armySpeed = armyCursorSnapshot.NavalSpeed;
            }

            var ratio = armyCursorSnapshot.MovementRatio;
            // Remaining movement is rounded up before the gauge divides it by speed. With speed 4
            // and ratio 0.3, 4 times 0.3 is 1.2, which rounds to 2, so the gauge shows 2 divided
            // by 4, that is 0.5. The labels below format the unrounded 1.2.
            var movementLeft = FixedPoint.Ceiling(armySpeed * ratio);
            this.moveToButton.Appendix<ActionItem_CircularGauge>()?.Refresh((float)((movementLeft / armySpeed)), 0.0f);

            // Tags are cleared before they are applied, so the Inactive tag is removed once
            // movement returns.
            this.moveLabelsStyleTagsListeners.ClearTags();
            // Inactive applies only when no movement is left and debug mode is off; a ratio of
            // exactly zero counts as empty.
            if (ratio <= FixedPoint.Zero && !this.infiniteMovementRatioToggled)
            {
                this.moveLabelsStyleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Inactive);
            }
            this.moveLabelsStyleTagsListeners.ApplyTags();

            string movementLeftFormatted = Utils.FormatUtils.FormatAmount(armySpeed * ratio);
            string movementMaxFormatted = Utils.FormatUtils.FormatAmount(armySpeed);
            // In debug mode both labels are wrapped in the debug colour; otherwise they show the
            // plain formatted text.
            this.currentMovementLabel.Text = this.infiniteMovementRatioToggled ? Utils.TextUtils.ColorizeText(movementLeftFormatted, TextUtils.DebugColorHexa) : movementLeftFormatted;
            this.maxMovementLabel.Text = this.infiniteMovementRatioToggled ? Utils.TextUtils.ColorizeText(Utils.TextUtils.Localize("%ArmyScreenMaxMovementSpeedFormat", movementMaxFormatted), TextUtils.DebugColorHexa) : Utils.TextUtils.Localize("%ArmyScreenMaxMovementSpeedFormat", movementMaxFormatted);

            // The description embeds the current input symbols, so it is rebuilt on every refresh
            // and the tooltip is told its content changed.
            this.moveToButton.TooltipTarget.Description = Utils.TextUtils.Localize("%ArmyActionTypeMoveDescription", InputUtils.GetActivateOrSelectSymbol(), InputUtils.GetArmyShortcutActionSymbol());
            this.moveToButton.Tooltip.OnContentChanged();
        }

        /// <summary>
        /// instant is true only on the refresh that follows an army change, so the toggle takes the
        /// new army's state without a transition.
        /// </summary>
        private void RefreshAutoExploreAction(ref ArmyActionInfo autoExploreArmyActionInfo, bool instant = false)
        {
            if (!this.autoExploreToggle.UpdateVisibility(autoExploreArmyActionInfo.ArmyAction, autoExploreArmyActionInfo.FailureFlags, ref autoExploreArmyActionInfo.ActionUnlockInfo))
                return;

            this.autoExploreToggle.SetInteractive(autoExploreArmyActionInfo.IsValid);

            // The checked state comes from the snapshot, not from the widget, so a pending order
            // shows only once the snapshot reports it.
            bool checkState = Snapshots.ArmyCursorSnapshot.PresentationData.AutoExplore;
            this.autoExploreToggle.SetState(checkState, instant);
            this.autoExploreToggle.SetFailures(ref autoExploreArmyActionInfo.FailureFlags, ref autoExploreArmyActionInfo.ActionUnlockInfo);
        }

        /// <summary>
        /// One button for two actions. ANDing the failure flags keeps only failures the two share,
        /// so the result is None if either attack is possible. For example, if the army attack
        /// fails on flag A and the settlement attack on flag B, with no bits in common, A and B
        /// give None and the button is interactive.
        /// </summary>
        private void RefreshAttackActions(ref ArmyActionInfo attackArmyInfo, ref ArmyActionInfo attackSettlementInfo)
        {
            var flags = attackArmyInfo.FailureFlags & attackSettlementInfo.FailureFlags;
            // The flags-only UpdateVisibility overload is used, because the merged result has no
            // single action or unlock info.
            if (!this.attackButton.UpdateVisibility(flags))
                return;

            this.attackButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyAttackCursor);

            this.attackButton.SetInteractive(flags == ArmyActionFailureFlags.None);
            this.attackButton.SetFailures(ref flags);

            this.attackButton.TooltipTarget.Description = Utils.TextUtils.Localize("%ArmyActionTypeAttackArmyDescription", InputUtils.GetActivateOrSelectSymbol(), InputUtils.GetArmyShortcutActionSymbol());
            this.attackButton.Tooltip.OnContentChanged();
        }

        /// <summary>
        /// Activation feedback is on only while the bombard cursor is open with a SelectedUnitCount
        /// of zero or less.
        /// </summary>
        private void RefreshBombardAction(ref ArmyActionInfo bombardArmyActionInfo)
        {
            if (!this.bombardButton.UpdateVisibility(bombardArmyActionInfo.ArmyAction, bombardArmyActionInfo.FailureFlags, ref bombardArmyActionInfo.ActionUnlockInfo))
                return;

            bool feedbackActive;
            var bombardCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as ArmyBombardCursor;
            feedbackActive = bombardCursor != null && bombardCursor.SelectedUnitCount <= 0; // No unit is selected

            this.bombardButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(feedbackActive);

            this.bombardButton.SetInteractive(bombardArmyActionInfo.IsValid);
            this.bombardButton.SetFailures(ref bombardArmyActionInfo.FailureFlags, ref bombardArmyActionInfo.ActionUnlockInfo);
        }

        /// <summary>
        /// Rebuilds the empire's missing strategic resources for airport use in the reused
        /// missingStrategicToUseAirport list. The tooltip gets its Data with Length as the count of
        /// entries to read. Feedback is on while the destination airport cursor is open.
        /// </summary>
        private void RefreshUseAirportAction(ref ArmyActionInfo useAirportInfo)
        {
            if (!this.useAirportButton.UpdateVisibility(useAirportInfo.ArmyAction, useAirportInfo.FailureFlags, ref useAirportInfo.ActionUnlockInfo))
                return;

            var armyCursorSnapshot = Snapshots.ArmyCursorSnapshot.PresentationData;
            var empireIndex = armyCursorSnapshot.EmpireIndex;

            ref var empireInfo = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[empireIndex];

            // Cleared first because the list persists across refreshes and
            // GetMissingStrategicResources fills it by ref.
            missingStrategicToUseAirport.Clear();
            Utils.GameUtils.Resources.GetMissingStrategicResources(empireInfo.EmpireIndex, empireInfo.UseAirportResourceAccess, ref missingStrategicToUseAirport);

            this.useAirportButton.TooltipTarget.ResourceAccessInfos = missingStrategicToUseAirport.Data;
            this.useAirportButton.TooltipTarget.ResourceAccessInfosCount = missingStrategicToUseAirport.Length;

            this.useAirportButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is DestinationAirportSelectionCursor);

            this.useAirportButton.SetInteractive(useAirportInfo.IsValid);
            this.useAirportButton.SetFailures(ref useAirportInfo.FailureFlags, ref useAirportInfo.ActionUnlockInfo);
        }

        /// <summary>
        /// Handles the settler founding button and the camp button. It first looks for a settler in
        /// the army cursor to find the settlement starting package for the settler tooltip. The
        /// package stays null when the cursor is not a BaseArmyCursor, no settler is found, or the
        /// unit definition does not resolve to a SettlerUnitDefinition.
        /// </summary>
        private void RefreshClaimTerritoryActions(ref ArmyActionInfo createCampInfo, ref ArmyActionInfo settleCapitalInfo, ref ArmyActionInfo foundCityWithSettlerInfo)
        {
            var armyCursorSnapshot = Snapshots.ArmyCursorSnapshot.PresentationData;

            Cyrotor.Mercury.Data.Simulation.SettlementStartingPackageDefinition settlementStartingPackageDefinition = null;

            SettlementPlacementCursor settlementPlacementCursor;

            // Stays -1 unless TryFindAnySettlerUnitInfoIndex succeeds, and it is only read inside
            // that branch.
            int armyUnitInfoIndex = -1;
            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor baseArmyCursor
             && baseArmyCursor.TryFindAnySettlerUnitInfoIndex(out armyUnitInfoIndex))
            {
                ref var unitInfo = ref Snapshots.ArmyCursorSnapshot.PresentationData.UnitInfo[armyUnitInfoIndex];
                SettlerUnitDefinition settlerUnitDefinition = null;
                if (Utils.GameUtils.TryGetConstructibleDefinition(unitInfo.UnitDefinitionName, out settlerUnitDefinition))
                {
                    settlementStartingPackageDefinition = settlerUnitDefinition.SettlerStartingPack.GetDatatableElement<SettlementStartingPackageDefinition>();
                }
            }

            // Current empire info, used below for the resource option flag, the IsAncestralHills
            // check and the camp cost parameter.
            ref var empireInfo = ref Utils.GameUtils.GetCurrentEmpireInfo();
            // Null unless the settlement placement cursor is open; both buttons use its settle
            // type for activation feedback.
            settlementPlacementCursor = Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor as SettlementPlacementCursor;

            if (this.foundCityWithSettlerButton.UpdateVisibility(foundCityWithSettlerInfo.ArmyAction, foundCityWithSettlerInfo.FailureFlags, ref foundCityWithSettlerInfo.ActionUnlockInfo))
            {
                bool activationFeedback = false;

                if (settlementPlacementCursor != null)
                {
                    SettlementPlacementCursor.SettleType settleType = settlementPlacementCursor.GetSettleType();
                    // Lit for either of the two advanced-city settle types, the same pair for
                    // which FoundCityWithSettler_LeftClick backs out of the cursor.
                    activationFeedback = settleType == SettlementPlacementCursor.SettleType.AdvancedCity
                                      || settleType == SettlementPlacementCursor.SettleType.AdvancedCity_Selection;
                }

                this.foundCityWithSettlerButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(activationFeedback);

                this.foundCityWithSettlerButton.SetInteractive(foundCityWithSettlerInfo.IsValid);

                this.foundCityWithSettlerButton.TooltipTarget.SettlementStartingPackageDefinition = settlementStartingPackageDefinition;
                this.foundCityWithSettlerButton.SetFailures(ref foundCityWithSettlerInfo.FailureFlags, ref foundCityWithSettlerInfo.ActionUnlockInfo);
            }

            // The group's visibility is set from the button's visibility, so the group hides along
            // with it.
            bool createCampActionVisible = this.claimTerritoryButton.UpdateVisibility(createCampInfo.ArmyAction, createCampInfo.FailureFlags, ref createCampInfo.ActionUnlockInfo);
            this.claimTerritoryButtonGroup.UITransform.VisibleSelf = createCampActionVisible;
            if (createCampActionVisible)
            {
                this.claimTerritoryButton.SetInteractive(createCampInfo.IsValid);

                // Affordability depends only on the NotEnoughCultureOrMoney bit. Any other failure
                // leaves the cost display marked as affordable.
                bool canAffordCampCost = (createCampInfo.FailureFlags & ArmyActionFailureFlags_Part1.NotEnoughCultureOrMoney) == ArmyActionFailureFlags.None;
                this.claimTerritoryButton?.Appendix<ActionItem_UnitCost>()?.Refresh(cost: createCampInfo.InstantUnitCost, canAfford: canAffordCampCost);
                this.claimTerritoryButton.TooltipTarget.UnitInstantCost = createCampInfo.InstantUnitCost;
                this.claimTerritoryButton.TooltipTarget.CanAffordUnitCost = canAffordCampCost;

                // The description is built in the shared Utils.GameUtils.StringBuilder, so it is
                // cleared first. The localized mapper description comes first, or an empty string
                // when there is no mapper. For armies that are not nomadic, a cost line follows.
                Utils.GameUtils.StringBuilder.Clear();
                Utils.GameUtils.StringBuilder.Append(Utils.TextUtils.Localize(this.claimTerritoryButton.UIMapper?.Description ?? string.Empty));

                if (!Snapshots.ArmyCursorSnapshot.PresentationData.IsNomadic)
                {
                    // Food by default; Population when the empire has
                    // IsOptionResourcePopulationEnabled.
                    var recipientSettlementResourceType = UIResourceType.Food;

                    if ((empireInfo.MiscFlags & Cyrotor.Mercury.Interop.EmpireFlags.IsOptionResourcePopulationEnabled) != 0)
                        recipientSettlementResourceType = UIResourceType.Population;

                    UIMapper recipientSettlementResourceTypeUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(recipientSettlementResourceType);
                    string resourceName = Utils.TextUtils.Localize(recipientSettlementResourceTypeUIMapper?.Title ?? Utils.TextUtils.ErrorText($"Missing UIMapper for UIResourceType '{recipientSettlementResourceType}'"));
                    string sacrificedResourceWithResourceIcon = $"{resourceName}\u00A0{Utils.TextUtils.ColorizeText(recipientSettlementResourceTypeUIMapper.Symbol, recipientSettlementResourceTypeUIMapper.Color)}";

                    Utils.GameUtils.StringBuilder.AppendInNewLine(Utils.TextUtils.Localize("%ArmyActionTypeCreateCampWithCostDescription", sacrificedResourceWithResourceIcon));
                }
                this.claimTerritoryButton.TooltipTarget.Description = Utils.GameUtils.StringBuilder.ToString();

                // Finds the army's tile in the local empire's tile table, then the empire that
                // owns that tile's territory. If the owner is the army's own empire, the territory
                // counts as already affected.
                ref var unitTileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[armyCursorSnapshot.TileIndex];
                bool isTerritoryAlreadyAffected = Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[unitTileInfo.TerritoryIndex].EmpireIndex == armyCursorSnapshot.EmpireIndex;
                // Blinks only when camp creation is valid, the empire lacks IsAncestralHills and
                // the tile's territory is not already the army's empire's.
                bool feedbackActive = createCampInfo.IsValid
                                   && (empireInfo.MiscFlags & Cyrotor.Mercury.Interop.EmpireFlags.IsAncestralHills) == 0
                                   && !isTerritoryAlreadyAffected;

                this.claimTerritoryButton.Appendix<ActionItem_Blink>()?.Refresh(feedbackActive, false);

                bool activationFeedback = false;
                if (settlementPlacementCursor != null)
                {
                    SettlementPlacementCursor.SettleType settleType = settlementPlacementCursor.GetSettleType();
                    // The camp button's feedback is on for settle types None and FirstCity, the
                    // same pair for which ClaimTerritoryButton_LeftClick backs out of the cursor.
                    activationFeedback = settleType == SettlementPlacementCursor.SettleType.None || settleType == SettlementPlacementCursor.SettleType.FirstCity;
                }

                this.claimTerritoryButton.Appendix<ActionItem_ActivationFeedback>()?.Refresh(activationFeedback);

                // Failure text is built in two passes, one per flags part, into the same cleared
                // builder. Each AppendParam supplies the value put into that flag's message, and
                // the NotEnoughCultureOrMoney message receives the empire's camp unit cost plus
                // one.
                Utils.GameUtils.StringBuilder.Clear();
                this.claimTerritoryButton.GenerateFailures(createCampInfo.FailureFlags.FirstFailureFlags, ref createCampInfo.ActionUnlockInfo)
                                         .AppendParam(ArmyActionFailureFlags_Part1.NotEnoughCultureOrMoney, empireInfo.ArmySettleCampInstantUnitCost + 1)
                                         .Translate(Utils.GameUtils.StringBuilder);

                this.claimTerritoryButton.GenerateFailures(createCampInfo.FailureFlags.SecondFailureFlags)
                                         .AppendParam(ArmyActionFailureFlags_Part2.NotEnoughRevealedTilesOnForestArea, Utils.FormatUtils.FormatCultureCost(createCampInfo.InstantCultureCost))
                                         .AppendParam(ArmyActionFailureFlags_Part2.NotEnoughRevealedTilesOnCampArea, Utils.FormatUtils.FormatMoneyCost(createCampInfo.InstantMoneyCost))
                                         .Translate(Utils.GameUtils.StringBuilder);

                // The failure text is written directly to the tooltip here; the other widgets
                // receive theirs through SetFailures.
                this.claimTerritoryButton.TooltipTarget.Failures = Utils.GameUtils.StringBuilder.ToString();
            }
        }

        /// <summary>
        /// The toggle follows ArmyState.Ransacking. The remaining duration stays 0 unless the
        /// cursor snapshot's RansackInfoIndex and that entry's PoolAllocationIndex are both
        /// non-negative. In that case it takes CurrentDurationRemaining from the game snapshot.
        /// </summary>
        private void RefreshRansackAction(ref ArmyActionInfo ransackArmyActionInfo, ref ArmyInfo armyInfo)
        {
            if (!this.ransackToggle.UpdateVisibility(ransackArmyActionInfo.ArmyAction, ransackArmyActionInfo.FailureFlags, ref ransackArmyActionInfo.ActionUnlockInfo))
                return;

            bool checkState = armyInfo.ArmyState == ArmyState.Ransacking;
            this.ransackToggle.SetState(checkState);

            int remainingDuration = 0;

            var ransackInfoIndex = Snapshots.ArmyCursorSnapshot.PresentationData.RansackInfoIndex;
            if (ransackInfoIndex >= 0)
            {
                ref var ransackInfo = ref Snapshots.GameSnapshot.PresentationData.RansackInfo.Data[ransackInfoIndex];
                if (ransackInfo.PoolAllocationIndex >= 0)
                {
                    remainingDuration = ransackInfo.CurrentDurationRemaining;
                }
            }

            // Feedback is on while the army is ransacking or while the ransack target cursor is
            // open.
            bool feedbackActive = checkState || Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyRansackCursor;
            this.ransackToggle.Appendix<ActionItem_ActivationFeedback>()?.Refresh(feedbackActive);

            this.ransackToggle.Appendix<ActionItem_Duration>()?.Refresh(remainingDuration);

            this.ransackToggle.SetInteractive(ransackArmyActionInfo.IsValid);
            this.ransackToggle.SetFailures(ref ransackArmyActionInfo.FailureFlags, ref ransackArmyActionInfo.ActionUnlockInfo);
        }

        /// <summary>
        /// Two modes, chosen by ArmyState. While the army is cutting, the toggle skips
        /// UpdateVisibility and stays interactive, so switching it off reaches
        /// ToggleCutForest(false) and the stop order. Its description then lists the effects and
        /// the duration shows a turn countdown. Otherwise normal visibility, failure and feedback
        /// handling applies, with the duration reset to 0.
        /// </summary>
        private void RefreshCutForestAction(ref ArmyActionInfo cutForestArmyActionInfo, ref ArmyInfo armyInfo, ref ArmyCutForestActionInfo armyCutForestActionInfo)
        {
            bool isAlreadyCuttingForest = armyInfo.ArmyState == ArmyState.CuttingForest;

            // The state is written before the branch, so it is updated even when the not-cutting
            // branch later finds the toggle hidden.
            this.cutForestToggle.SetState(isAlreadyCuttingForest);

            if (isAlreadyCuttingForest)
            {
                this.cutForestToggle.SetInteractive(value: true);

                Utils.GameUtils.StringBuilder.Clear();
                Utils.TextUtils.StartLocalize("%ArmyActionTypeCutForestStopDescription").Translate(Utils.GameUtils.StringBuilder);
                // The remaining turns are computed from the army's CombatStrength, so the number
                // shown follows the army's current strength. The same call feeds the duration
                // appendix below. Terrain before and after, production gain, recipient settlement
                // and siege values come from the cut forest info.
                Utils.GameUtils.ArmyActions.LocalizeCutForestEffects(armyCutForestActionInfo.ComputeRemainingTurns(armyInfo.CombatStrength),
                                                               Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo[armyInfo.TileIndex].TerrainType,
                                                               armyCutForestActionInfo.DestinationTerrainType,
                                                               armyCutForestActionInfo.ProductionGain,
                                                               armyCutForestActionInfo.RecipientSettlement,
                                                               armyCutForestActionInfo.SiegePointNet,
                                                               armyCutForestActionInfo.RecipientSiege,
                                                               Utils.GameUtils.StringBuilder);
                this.cutForestToggle.TooltipTarget.Description = Utils.GameUtils.StringBuilder.ToString();

                var remainingDuration = armyCutForestActionInfo.ComputeRemainingTurns(armyInfo.CombatStrength);
                this.cutForestToggle.Appendix<ActionItem_Duration>()?.Refresh(remainingDuration);
            }
            else
            {
                if (!this.cutForestToggle.UpdateVisibility(cutForestArmyActionInfo.ArmyAction, cutForestArmyActionInfo.FailureFlags, ref cutForestArmyActionInfo.ActionUnlockInfo))
                    return;

                this.cutForestToggle.TooltipTarget.Description = Utils.TextUtils.Localize("%ArmyActionTypeCutForestStartDescription");

                bool feedbackActive = isAlreadyCuttingForest || Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyCutForestCursor;
                this.cutForestToggle.Appendix<ActionItem_ActivationFeedback>()?.Refresh(feedbackActive);
                this.cutForestToggle.Appendix<ActionItem_Duration>()?.Refresh(0);

                this.cutForestToggle.SetInteractive(cutForestArmyActionInfo.IsValid);
                this.cutForestToggle.SetFailures(ref cutForestArmyActionInfo.FailureFlags, ref cutForestArmyActionInfo.ActionUnlockInfo);
            }
        }

        /// <summary>
        /// Checked and lit while AwakeState is SleepUntilHealed. AwakeState holds a single value,
        /// so at most one of the three posture toggles is checked at a time.
        /// </summary>
        private void RefreshSleepUntilHealedAction(ref ArmyActionInfo sleepUntilHealedArmyActionInfo, ref ArmyInfo armyInfo)
        {
            if (!this.sleepUntilHealedToggle.UpdateVisibility(sleepUntilHealedArmyActionInfo.ArmyAction, sleepUntilHealedArmyActionInfo.FailureFlags, ref sleepUntilHealedArmyActionInfo.ActionUnlockInfo))
                return;

            this.sleepUntilHealedToggle.SetInteractive(sleepUntilHealedArmyActionInfo.IsValid);

            bool checkState = armyInfo.AwakeState == AwakeState.SleepUntilHealed;
            this.sleepUntilHealedToggle.SetState(checkState);

            this.sleepUntilHealedToggle.Appendix<ActionItem_ActivationFeedback>()?.Refresh(checkState);
            this.sleepUntilHealedToggle.SetFailures(ref sleepUntilHealedArmyActionInfo.FailureFlags, ref sleepUntilHealedArmyActionInfo.ActionUnlockInfo);
        }

        /// <summary>
        /// Same as the other posture refreshes, keyed on AwakeState.SkipOneTurn.
        /// </summary>
        private void RefreshSkipTurnAction(ref ArmyActionInfo skipTurnAction, ref ArmyInfo armyInfo)
        {
            if (!this.skipOneTurnToggle.UpdateVisibility(skipTurnAction.ArmyAction, skipTurnAction.FailureFlags, ref skipTurnAction.ActionUnlockInfo))
                return;

            this.skipOneTurnToggle.SetInteractive(skipTurnAction.IsValid);

            bool checkState = armyInfo.AwakeState == AwakeState.SkipOneTurn;
            this.skipOneTurnToggle.SetState(checkState);

            this.skipOneTurnToggle.Appendix<ActionItem_ActivationFeedback>()?.Refresh(checkState);
            this.skipOneTurnToggle.SetFailures(ref skipTurnAction.FailureFlags, ref skipTurnAction.ActionUnlockInfo);
        }

        /// <summary>
        /// Same as the other posture refreshes, keyed on AwakeState.Asleep.
        /// </summary>
        private void RefreshSleepAction(ref ArmyActionInfo sleepArmyActionInfo, ref ArmyInfo armyInfo)
        {
            if (!this.sleepToggle.UpdateVisibility(sleepArmyActionInfo.ArmyAction, sleepArmyActionInfo.FailureFlags, ref sleepArmyActionInfo.ActionUnlockInfo))
                return;

            this.sleepToggle.SetInteractive(sleepArmyActionInfo.IsValid);

            bool checkState = armyInfo.AwakeState == AwakeState.Asleep;
            this.sleepToggle.SetState(checkState);

            this.sleepToggle.Appendix<ActionItem_ActivationFeedback>()?.Refresh(checkState);
            this.sleepToggle.SetFailures(ref sleepArmyActionInfo.FailureFlags, ref sleepArmyActionInfo.ActionUnlockInfo);
        }

        /// <summary>
        /// Coroutine shared by the three posture toggles and their shortcuts. It disables all three
        /// toggles, records the army, posts a tracked OrderChangeEntityAwakeState and waits for it
        /// to complete. If the order is processed, it waits WaitForAwakeState seconds, stopping
        /// early if the selected army changes, and then may move focus to the next idle army.
        /// CleanAwakeStateWaiting runs on each of its exit paths.
        /// </summary>
        private IEnumerator SendAwakeStateOrder(AwakeState nextState)
        {
            this.skipOneTurnToggle.UITransform.InteractiveSelf = false;
            this.sleepToggle.UITransform.InteractiveSelf = false;
            this.sleepUntilHealedToggle.UITransform.InteractiveSelf = false;

            // Stored so the wait loop can tell when the cursor has moved to another army.
            this.armyGUIDForAwakeState = Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID;

            var orderChangeArmyPosture = new OrderChangeEntityAwakeState()
            {
                EntityGuid = Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID,
                AwakeState = nextState
            };
            var orderTicket = SandboxManager.PostAndTrackOrder(orderChangeArmyPosture);

            // If the result is anything other than Processed, the method goes straight to
            // CleanAwakeStateWaiting and skips the wait and the focus change.
            yield return orderTicket.DoWaitForCompletion();

            if (orderTicket.Result == PostOrderResponse.Processed)
            {
                float startTime = UnityEngine.Time.time;
                // Time.time is Unity's scaled game time, and yield return null resumes on the next
                // frame, so this polls once per frame for 0.5 seconds.
                while (UnityEngine.Time.time - startTime < WaitForAwakeState)
                {
                    if (Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID != this.armyGUIDForAwakeState)
                    {
                        CleanAwakeStateWaiting();
                        yield break;
                    }

                    yield return null;
                }

                // Only a posture other than Awoken moves focus, and only when the
                // ActivateNextArmyFocus setting is on; waking an army leaves it selected.
                if (nextState != AwakeState.Awoken
                    && this.gameplaySettingsService.ActivateNextArmyFocus)
                {
                    ArmyScreen.SelectNextIdleArmy(1);
                }
            }

            CleanAwakeStateWaiting();
        }

        /// <summary>
        /// Restores each posture toggle's interactivity from its action's IsValid in the current
        /// snapshot. It does this only when the cursor snapshot is not locked and the UI is not
        /// locked by end of turn; otherwise the toggles stay disabled.
        /// </summary>
        private void CleanAwakeStateWaiting()
        {
            if (!Snapshots.ArmyCursorSnapshot.PresentationData.IsLocked
                && !Cyrotor.Mercury.Presentation.Presentation.PresentationUIController.IsUILockedByEndTurn)
            {
                // ArmyActions is indexed by casting ArmyActionType to int.
                this.skipOneTurnToggle.UITransform.InteractiveSelf = Snapshots.ArmyCursorSnapshot.PresentationData.ArmyActions[(int)ArmyActionType.SkipOneTurn].IsValid;
                this.sleepToggle.UITransform.InteractiveSelf = Snapshots.ArmyCursorSnapshot.PresentationData.ArmyActions[(int)ArmyActionType.Sleep].IsValid;
                this.sleepUntilHealedToggle.UITransform.InteractiveSelf = Snapshots.ArmyCursorSnapshot.PresentationData.ArmyActions[(int)ArmyActionType.SleepUntilHealed].IsValid;
            }
        }

        /// <summary>
        /// Works as a toggle. If the move cursor is already open, Back leaves it. Otherwise, with
        /// any army cursor, it calls UnselectAll(false), copies the selected units into the reused
        /// buffer and opens the move cursor with them, then shows the instruction window. It does
        /// nothing without a BaseArmyCursor.
        /// </summary>
        private void TriggerMoveTo()
        {
            if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor armyCursor))
                return;

            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyMoveCursor armyMoveCursor)
            {
                armyMoveCursor.Back();
            }
            else
            {
                armyCursor.UnselectAll(false);

                // The buffer is passed by ref, so FillSelectedUnits may replace it; the count says
                // how many entries are filled.
                armyCursor.FillSelectedUnits(ref this.workingSelectedUnits, out this.workingSelectedUnitCount);

                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToArmyMoveCursor(armyCursor.EntityGUID, this.workingSelectedUnits, this.workingSelectedUnitCount);

                UserInstructionWindow.ShowForCursor("%UserInstructionMoveToTitle");
            }
        }

        /// <summary>
        /// Starting clears the selection and opens the ransack target cursor with its instruction
        /// window. Stopping posts OrderRansack for the army's current tile with true as the final
        /// argument. It does nothing without a BaseArmyCursor.
        /// </summary>
        private void ToggleRansack(bool start)
        {
            if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor armyCursor))
                return;

            if (start)
            {
                armyCursor.UnselectAll(false);

                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToArmyRansackCursor(armyCursor.EntityGUID);

                UserInstructionWindow.ShowForCursor(Utils.TextUtils.Localize("%UserInstructionRansackTitle"));
            }
            else
            {
                SandboxManager.PostOrder(new OrderRansack(armyCursor.EntityGUID, Snapshots.ArmyCursorSnapshot.PresentationData.TileIndex, true));
            }
        }

        /// <summary>
        /// Starting clears the selection and opens the cut forest target cursor. Stopping posts
        /// OrderCutForest with StopAction set for the cursor snapshot's army. It does nothing
        /// without a BaseArmyCursor.
        /// </summary>
        private void ToggleCutForest(bool start)
        {
            if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor armyCursor))
                return;

            if (start)
            {
                armyCursor.UnselectAll(false);

                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToArmyCutForestCursor(armyCursor.EntityGUID);

                UserInstructionWindow.ShowForCursor("%ArmyActionTypeCutForestInstruction");
            }
            else
            {
                SandboxManager.PostOrder(new OrderCutForest() { ArmyGUID = Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, StopAction = true });
            }
        }

        /// <summary>
        /// Posts the requested value rather than flipping it, so calling it twice with the same
        /// value asks for the same state both times.
        /// </summary>
        private void ToggleAutoExplore(bool start)
        {
            SandboxManager.PostOrder(new OrderToggleAutoExplore() { EntityGUID = Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, AutoExplore = start });
        }

        /// <summary>
        /// Shows or hides the actions container to match the toggle, then resyncs the tooltip text
        /// and separator from the container's Shown flag.
        /// </summary>
        private void ExpandToggle_Switch(IUIToggle toggle, bool state)
        {
            this.armyActionsShowable.UpdateVisibility(state);

            this.RefreshExpandToggle();
        }

        private void MoveToButton_LeftClick()
        {
            TriggerMoveTo();
        }

        /// <summary>
        /// Cheat handler that does nothing unless GodMode.Enabled. Ctrl clears the infinite-ratio
        /// flag and Shift sets it, with Ctrl taking priority when both are held. Every click then
        /// posts a movement ratio from CheatUtils.GetCheatAmount, clamped to at least 0.
        /// </summary>
        private void MoveDebugButton_LeftClick(IUIButton button)
        {
            if (!GodMode.Enabled)
                return;

            if (InputUtils.IsCtrlPressed())
            {
                this.infiniteMovementRatioToggled = false;
            }
            else if (InputUtils.IsShiftPressed())
            {
                this.infiniteMovementRatioToggled = true;
            }

            float cheatAmount = Mathf.Max(CheatUtils.GetCheatAmount(1.0f, 1.0f, false), 0.0f);
            SandboxManager.PostOrder(new OrderChangeMovementRatio(Snapshots.ArmyCursorSnapshot.PresentationData.EntityGUID, cheatAmount));
        }

        /// <summary>
        /// Same toggle pattern as TriggerMoveTo: Back out of an open destination airport cursor, or
        /// clear the selection and open it with its instruction window.
        /// </summary>
        private void UseAirportButton_LeftClick()
        {
            if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor armyCursor))
                return;

            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is DestinationAirportSelectionCursor airportSelectionCursor)
            {
                airportSelectionCursor.Back();
            }
            else
            {
                armyCursor.UnselectAll(false);

                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToDestinationAirportSelectionCursor(armyCursor.EntityGUID);

                UserInstructionWindow.ShowForCursor("%UserInstructionUseAirportTitle");
            }
        }

        /// <summary>
        /// A second click backs out when the settlement cursor is open with FirstCity or None. Any
        /// other cursor, including the settlement cursor in another settle type, switches to
        /// placement in Camp mode. A click always opens Camp, whereas the shortcut can choose
        /// FirstCity or AdvancedCity.
        /// </summary>
        private void ClaimTerritoryButton_LeftClick()
        {
            if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor armyCursor))
                return;

            if (armyCursor is SettlementPlacementCursor settlementPlacementCursor)
            {
                var settleType = settlementPlacementCursor.GetSettleType();
                if (settleType == SettlementPlacementCursor.SettleType.FirstCity
                 || settleType == SettlementPlacementCursor.SettleType.None)
                {
                    settlementPlacementCursor.Back();
                    return;
                }
            }

            armyCursor.UnselectAll(false);

            Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSettlementPlacementCursor(armyCursor.EntityGUID, SettlementPlacementCursor.SettleType.Camp);

            UserInstructionWindow.ShowForCursor("%UserInstructionClaimTerritoryTitle", null, InputUtils.GetActivateOrSelectSymbol, InputUtils.GetCancelOrExitSymbol);
        }

        /// <summary>
        /// Counterpart of the camp click. It backs out for the two advanced-city settle types and
        /// otherwise opens placement in AdvancedCity mode, with select and cancel symbols in the
        /// instruction window.
        /// </summary>
        private void FoundCityWithSettler_LeftClick()
        {
            if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor armyCursor))
                return;

            if (armyCursor is SettlementPlacementCursor settlementPlacementCursor)
            {
                var settleType = settlementPlacementCursor.GetSettleType();
                if (settleType == SettlementPlacementCursor.SettleType.AdvancedCity
                 || settleType == SettlementPlacementCursor.SettleType.AdvancedCity_Selection)
                {
                    settlementPlacementCursor.Back();
                    return;
                }
            }

            armyCursor.UnselectAll(false);

            Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToSettlementPlacementCursor(armyCursor.EntityGUID, SettlementPlacementCursor.SettleType.AdvancedCity);

            UserInstructionWindow.ShowForCursor("%UserInstructionFoundCityTitle", null, InputUtils.GetActivateOrSelectSymbol, InputUtils.GetCancelOrExitSymbol);
        }

        /// <summary>
        /// Toggle pattern: Back out of an open attack cursor, or clear the selection and open it.
        /// Unlike the other targeting actions, it shows no instruction window.
        /// </summary>
        private void AttackButton_LeftClick()
        {
            if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor armyCursor))
                return;

            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyAttackCursor armyAttackCursor)
            {
                armyAttackCursor.Back();
            }
            else
            {
                armyCursor.UnselectAll(false);

                Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToArmyAttackCursor(armyCursor.EntityGUID);
            }
        }

        /// <summary>
        /// Switching on requests SleepUntilHealed and switching off requests Awoken; this panel
        /// owns the coroutine.
        /// </summary>
        private void SleepUntilHealedToggle_Switch(bool state)
        {
            AwakeState nextState = state ? AwakeState.SleepUntilHealed : AwakeState.Awoken;
            Cyrotor.Mercury.Presentation.Presentation.PresentationCoroutineController.StartCoroutine<AwakeState>(this, this.SendAwakeStateOrder, nextState);
        }

        /// <summary>
        /// Switching on requests Asleep and switching off requests Awoken.
        /// </summary>
        private void SleepToggle_Switch(bool state)
        {
            AwakeState nextState = state ? AwakeState.Asleep : AwakeState.Awoken;
            Cyrotor.Mercury.Presentation.Presentation.PresentationCoroutineController.StartCoroutine<AwakeState>(this, this.SendAwakeStateOrder, nextState);
        }

        /// <summary>
        /// Switching on requests SkipOneTurn and switching off requests Awoken.
        /// </summary>
        private void SkipOneTurnToggle_Switch(bool state)
        {
            AwakeState nextState = state ? AwakeState.SkipOneTurn : AwakeState.Awoken;
            Cyrotor.Mercury.Presentation.Presentation.PresentationCoroutineController.StartCoroutine<AwakeState>(this, this.SendAwakeStateOrder, nextState);
        }

        private void AutoExploreToggle_Switch(bool state)
        {
            this.ToggleAutoExplore(state);
        }

        private void RansackToggle_Switch(bool state)
        {
            this.ToggleRansack(state);
        }

        /// <summary>
        /// Backs out and returns if the bombard cursor is open. Otherwise it opens the bombard
        /// cursor in BombardConvert mode, passing null and 0. Unlike the other targeting actions,
        /// it calls neither UnselectAll nor the instruction window.
        /// </summary>
        private void BombardButton_LeftClick()
        {
            if (!(Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is BaseArmyCursor armyCursor))
                return;

            if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.CurrentCursor is ArmyBombardCursor armyBombardCursor)
            {
                armyBombardCursor.Back();
                return;
            }

            Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.ChangeToArmyBombardCursor(armyCursor.EntityGUID, null, 0, DamageActionType.BombardConvert);
        }

        private void CutForestButton_Switch(bool state)
        {
            this.ToggleCutForest(state);
        }

        /// <summary>
        /// Marks the panel dirty on every end-of-turn lock change, so the lock check in Refresh is
        /// evaluated again.
        /// </summary>
        private void PresentationUIController_UILockedByEndTurnChange(bool value)
        {
            this.Dirtyfy();
        }

        /// <summary>
        /// Army that the pending awake-state order targeted; the wait loop in SendAwakeStateOrder
        /// compares it with the cursor snapshot each frame.
        /// </summary>
        SimulationEntityGUID armyGUIDForAwakeState = SimulationEntityGUID.Zero;
        /// <summary>
        /// Seconds of Time.time that SendAwakeStateOrder waits after a processed order, before
        /// re-enabling the toggles and possibly moving focus.
        /// </summary>
        static readonly float WaitForAwakeState = 0.5f;

        /// <summary>
        /// Reused across refreshes to hold the empire's missing strategic resources for airport
        /// use; its Data and Length are handed to the airport tooltip.
        /// </summary>
        ListOfStruct<ResourceAccessInfo> missingStrategicToUseAirport = new ListOfStruct<ResourceAccessInfo>();
        /// <summary>
        /// Sixteen-slot buffer that TriggerMoveTo fills with the selected units for the move
        /// cursor; it is passed by ref so the callee can replace it.
        /// </summary>
        SimulationEntityGUID[] workingSelectedUnits = new SimulationEntityGUID[16];

        /// <summary>
        /// Army shown on the last Refresh. A mismatch with the snapshot's EntityGUID marks an army
        /// change, and Unbind resets it to Zero.
        /// </summary>
        SimulationEntityGUID currentArmyGUID = SimulationEntityGUID.Zero;
    }
}
