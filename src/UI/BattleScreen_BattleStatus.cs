/*
 * Drives the battle status panel. It caches the battle's side layout and the local empire's role,
 * then on each refresh pushes that into the two side widgets, the objective and strength texts,
 * the capture point button and warning, the wait-for-turn images, the turns strip and the per-side
 * turn effects. DoPostLoad must run first, because it stores the battle screen that Refresh reads
 * and prepares the turns strip; PreUnload undoes it. Bind builds a new cache and binds both sides
 * before a first instant Refresh. Later Refresh calls only update the cache's capture point and
 * deployment data, so the side roles stay fixed until the next Bind. RefreshTimers is driven
 * separately, with a shared stopwatch and a duration limit.
 */
using System.Collections;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.UIFx;

namespace Cyrotor.Mercury.UI
{
    using static Cyrotor.Mercury.Presentation.Presentation;
    /// <summary>
    /// Keeps its state in the cache struct, the recorded playing empire and the two FX flags below;
    /// several refresh helpers read roles from the cache instead of asking the battle again.
    /// </summary>
    public class BattleScreen_BattleStatus : Cyrotor.UI.UIComponent
    {
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private UILabel objectiveLabel;

        [SerializeField]
        private BattleActionItem_Button locateCapturePointButton;
        [SerializeField]
        private UITransform capturePointWarning;
        [SerializeField]
        private UITooltip capturePointWarningTooltip;
        [SerializeField]
        private UIButton closeButton;

        [SerializeField]
        private BattleScreen_SideMacaroon leftSide;
        [SerializeField]
        private BattleScreen_SideMacaroon rightSide;
        /// <summary>
        /// Shown only while the battle is in WaitForTurnBegin; a null array is treated as empty.
        /// </summary>
        [SerializeField]
        private UIAbstractImage[] waitForNewTurnImages;

        [Header("Strengths")]
        [SerializeField]
        private BattleScreen_StrengthGauge strengthGauge;
        /// <summary>
        /// Passed as both bottom corner radii to the gauge on every strength refresh.
        /// </summary>
        [SerializeField]
        private float strengthGaugeCornerRadius = 10f;
        [SerializeField]
        private UILabel strengthLabel;

        [Header("Turns")]
        [SerializeField]
        private BattleScreen_BattleTurns battleTurns;
        /// <summary>
        /// Starts as Invalid (undefined roles, leader indices -1), returns to it on Unbind, and is
        /// replaced on each Bind.
        /// </summary>
        private BattleScreen_BattleStatus.PresentationBattleCache cache = PresentationBattleCache.Invalid;

        [Header("FX")]
        [SerializeField]
        private UIFxRenderer leftSideTurnFX;
        [SerializeField]
        private UIFxRenderer rightSideTurnFX;

        private IBattleScreen battleScreen;
        /// <summary>
        /// Empire index last seen by RefreshFX; -1 means none is recorded, so the next index seen
        /// triggers a start or stop of the effects.
        /// </summary>
        private int currentPlayingEmpire = -1;
        /// <summary>
        /// Playing state of each side's turn effect, kept here and updated by reference through
        /// FXUtils.StartOrStopFX.
        /// </summary>
        private bool isLeftSideTurnFXPlaying;
        private bool isRightSideTurnFXPlaying;

        /// <summary>
        /// Stores the screen that Refresh asks for the selected contender, binds the locate button
        /// to the LocateCapturePoint action with the default hiding flags, and completes only once
        /// the turns strip has reserved its capsules.
        /// </summary>
        public IEnumerator DoPostLoad(IBattleScreen battleScreen)
        {
            this.battleScreen = battleScreen;

            locateCapturePointButton.Bind<UIBattleActionsFailureFlags>(UIBattleActionsType.LocateCapturePoint, ActionItemTooltipAutoFill.All, UIBattleActionsFailureFlags.None, BattleActionsUtils.DefaultHidingFailureFlags);
            locateCapturePointButton.LeftClick += LocateCapturePointButton_LeftClick;

            yield return this.battleTurns.DoPostLoad();
        }

        /// <summary>
        /// Reverses DoPostLoad: the click handler is detached before the button is unbound, and
        /// once battleScreen is cleared Refresh cannot run until the next DoPostLoad.
        /// </summary>
        public void PreUnload()
        {
            battleScreen = null;
            this.locateCapturePointButton.LeftClick -= LocateCapturePointButton_LeftClick;
            this.locateCapturePointButton.Unbind();
            this.battleTurns.PreUnload();
        }

        /// <summary>
        /// The close button is loaded before the base load and its handler attached after it;
        /// Unload detaches the handler before the base unload, in mirror order.
        /// </summary>
        protected override void Load()
        {
            closeButton.LoadIfNecessary();
            base.Load();
            closeButton.LeftClick += CloseButton_LeftClick;
        }

        protected override void Unload()
        {
            closeButton.LeftClick -= CloseButton_LeftClick;
            base.Unload();
        }

        /// <summary>
        /// The cache constructor leaves the capture point position invalid and the deployment flag
        /// false, so cache.Refresh fills them straight away. The title is set only here, not on
        /// later refreshes. The final Refresh passes instant as true.
        /// </summary>
        public void Bind(PresentationBattle battle)
        {
            this.cache = new PresentationBattleCache(battle);
            this.cache.Refresh(battle);

            RefreshBattleTitle(battle);
            this.leftSide.Bind(battle, this.cache.LeftRoleType);
            this.rightSide.Bind(battle, this.cache.RightRoleType);
            this.Refresh(battle, true);
        }

        /// <summary>
        /// Stops both turn effects and resets the recorded playing empire to -1, so after the next
        /// Bind the effects are worked out again from a stopped state.
        /// </summary>
        public void Unbind()
        {
            this.leftSide.Unbind();
            this.rightSide.Unbind();

            this.currentPlayingEmpire = -1;
            FXUtils.StartOrStopFX(leftSideTurnFX, false, ref this.isLeftSideTurnFXPlaying);
            FXUtils.StartOrStopFX(rightSideTurnFX, false, ref this.isRightSideTurnFXPlaying);

            this.cache = PresentationBattleCache.Invalid;
        }

        /// <summary>
        /// The cache is refreshed first so that the capture point helpers below see the current
        /// arena.
        /// </summary>
        public void Refresh(PresentationBattle battle, bool instant = false)
        {
            this.cache.Refresh(battle);

            this.leftSide.Refresh(battle, this.cache.LeftRoleType);
            this.rightSide.Refresh(battle, this.cache.RightRoleType);

            RefreshObjective(battle);
            RefreshCapturePointButton(battle);
            RefreshCapturePointWarning(battle);

            // Each side is highlighted when it is bound to the empire of the contender selected on
            // the battle screen.
            int selectedEmpireIndex = battleScreen.GetSelectedPresentationBattleContender().EmpireIndex;
            this.leftSide.Highlight(leftSide.IsBoundTo(selectedEmpireIndex));
            this.rightSide.Highlight(rightSide.IsBoundTo(selectedEmpireIndex));

            var isInWaitForTurnBegin = battle.CurrentBattleState == PresentationBattleStatus.WaitForTurnBegin;
            int imageLength = this.waitForNewTurnImages?.Length ?? 0;
            for (int i = 0; i < imageLength; i++) { this.waitForNewTurnImages[i].UITransform.VisibleSelf = isInWaitForTurnBegin; }

            RefreshStrengthsGauge(battle);

            // The turns strip is refreshed only in states it shows for, but its visibility is
            // updated on every call so it hides when the state leaves them.
            bool shouldShowTurn = battleTurns.ShouldShow(battle);
            if (shouldShowTurn)
            {
                this.battleTurns.Refresh(battle, instant);
            }
            this.battleTurns.UpdateVisibility(shouldShowTurn, instant);

            RefreshFX(battle);
        }

        /// <summary>
        /// Picks a duration for each side and hands both to the side widgets with the shared
        /// stopwatch. A limit of zero or less is passed unchanged to both sides. Otherwise, during
        /// a contender round only the side whose leader is the playing empire gets the limit and
        /// the other gets -1; both get -1 if neither leader is playing. Every other listed state
        /// gives both sides the limit.
        /// </summary>
        public void RefreshTimers(PresentationBattle battle, ref Stopwatch stopWatch, int maximumDuration, bool instant = false)
        {
            if (maximumDuration <= 0)
            {
                this.leftSide.RefreshTimer(ref stopWatch, maximumDuration, instant);
                this.rightSide.RefreshTimer(ref stopWatch, maximumDuration, instant);
                return;
            }

            int leftDuration = -1;
            int rightDuration = -1;
            switch (battle.CurrentBattleState)
            {
                case PresentationBattleStatus.ContenderRound:
                    if (cache.LeftLeaderEmpireIndex == battle.CurrentPlayingEmpireIndex)
                    {
                        leftDuration = maximumDuration;
                    }
                    else if (cache.RightLeaderEmpireIndex == battle.CurrentPlayingEmpireIndex)
                    {
                        rightDuration = maximumDuration;
                    }
                    break;

                case PresentationBattleStatus.Invalid:
                case PresentationBattleStatus.Started:
                case PresentationBattleStatus.Sieging:
                case PresentationBattleStatus.WaitingConfirmation:
                case PresentationBattleStatus.DeployingParticipants:
                case PresentationBattleStatus.Deployment:
                case PresentationBattleStatus.DeploymentAcknowledge:
                case PresentationBattleStatus.ResultAcknowledge:
                case PresentationBattleStatus.Finished:
                case PresentationBattleStatus.Destroyed:
                case PresentationBattleStatus.WaitForTurnBegin:
                    leftDuration = maximumDuration;
                    rightDuration = maximumDuration;
                    break;

                // An unlisted state is logged, and both sides get -1.
                default:
                    Diagnostics.LogError($"{battle.CurrentBattleState.GetType().Name} value :'{battle.CurrentBattleState}' is not handled. Please handle it.");
                    leftDuration = -1;
                    rightDuration = -1;
                    break;
            }

            this.leftSide.RefreshTimer(ref stopWatch, leftDuration, instant);
            this.rightSide.RefreshTimer(ref stopWatch, rightDuration, instant);
        }

        /// <summary>
        /// For a siege, the settlement comes from the siege record; otherwise it comes from the
        /// territory that owns the defender's tile. Its info index, the siege flag and an
        /// encampment flag taken from either army then pick the localized title.
        /// </summary>
        private void RefreshBattleTitle(PresentationBattle presentationBattle)
        {
            var settlementGuid = SimulationEntityGUID.Zero;
            if (presentationBattle.SiegeInfoIndex >= 0)
            {
                settlementGuid = Snapshots.GameSnapshot.PresentationData.SiegeInfo[presentationBattle.SiegeInfoIndex].SettlementGuid;
            }
            else
            {
                ref var defenderTileInfo = ref Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.TileInfo.Data[presentationBattle.DefenderPosition.ToTileIndex()];
                settlementGuid = (SimulationEntityGUID)Snapshots.GameSnapshot.PresentationData.TerritoryInfo.Data[defenderTileInfo.TerritoryIndex].SettlementGUID;
            }
            int settlementInfoIndex = Snapshots.GameSnapshot.PresentationData.GetIndexForSettlement((ulong)settlementGuid);
            bool isSiege = presentationBattle.SiegeInfoIndex >= 0;
            bool isEncampment = (presentationBattle.Attacker.ArmyFlags | presentationBattle.Defender.ArmyFlags).HasFlag(ArmyFlags.Encampment);
            this.titleLabel.Text = Utils.GameUtils.MilitaryForce.GetLocalizedBattleName(presentationBattle.DefenderTerritoryIndex, settlementInfoIndex, isSiege, isEncampment);
        }

        /// <summary>
        /// Picks the localization key for the local empire's goal. An uninvolved empire gets its
        /// own key. Sieging and WaitForTurnBegin override everything else; otherwise a capture
        /// point takes priority over the siege check. Only the first capture point is read.
        /// </summary>
        private void RefreshObjective(PresentationBattle presentationBattle)
        {
            if (cache.LocalEmpireRole == BattleGroupRoleType.Undefined)
            {
                this.objectiveLabel.Text = "%BattleObjectiveYouAreNotInvolved";
                return;
            }

            bool hasCapturePoint = (presentationBattle.Arena.CapturePoints?.Length ?? 0) > 0;

            string objectiveText;
            PresentationBattleStatus currentBattleState = presentationBattle.CurrentBattleState;
            if(currentBattleState== PresentationBattleStatus.Sieging)
            {
                objectiveText = cache.LocalEmpireRole == BattleGroupRoleType.Left ? "%BattleObjectivePrepareYourAssault" : "%BattleObjectivePrepareYourSortie";
            }else if (currentBattleState == PresentationBattleStatus.WaitForTurnBegin)
            {
                objectiveText = "%BattleObjectiveEndYourTurn";
            }
            else
            {
                var isSiege = false;
                // isSiege is true here only for a siege whose walls are breached. Other sieges
                // fall through to the plain battle texts, where the Left role is told to eliminate
                // all and the other role to survive, the reverse of the breached case.
                if (presentationBattle.SiegeInfoIndex >= 0)
                {
                    isSiege = Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[presentationBattle.SiegeInfoIndex].SiegeState == SiegeStates.WallBreached;
                }

                if (hasCapturePoint == true)
                {
                    ref var capturePoint = ref presentationBattle.Arena.CapturePoints[0];
                    // Ownership compares the local role with the point's owner group. The key then
                    // depends on whether the local empire originated the point: for example, an
                    // originator that does not hold it is told to retake its flag.
                    bool hasOwnershipOnCapturePoint = cache.LocalEmpireRole == capturePoint.OwnerGroup;
                    bool isLocalPlayerDefender = capturePoint.OriginatorEmpireIndex == Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                    if (hasOwnershipOnCapturePoint)
                    {
                        objectiveText = isLocalPlayerDefender ? "%BattleObjectiveDefendYourFlag" : "%BattleObjectiveHoldTheirFlag";
                    }
                    else
                    {
                        objectiveText = isLocalPlayerDefender ? "%BattleObjectiveRetakeYourFlag" : "%BattleObjectiveCaptureTheirFlag";
                    }
                }
                else if (isSiege)
                {
                    objectiveText = cache.LocalEmpireRole == BattleGroupRoleType.Left ? "%BattleObjectiveSurvive" : "%BattleObjectiveEliminateAll";
                }
                else
                {
                    objectiveText = cache.LocalEmpireRole == BattleGroupRoleType.Left ? "%BattleObjectiveEliminateAll" : "%BattleObjectiveSurvive";
                }
                
            }

            this.objectiveLabel.Text = objectiveText;
        }

        /// <summary>
        /// A local empire that is not a contender gets a default contender, and the failure flags
        /// decide the rest. When UpdateVisibility returns false the button is hidden and nothing
        /// else is set; otherwise the button is clickable only when no failure flag is set.
        /// </summary>
        private void RefreshCapturePointButton(PresentationBattle presentationBattle)
        {
            int battleContenderIndex = presentationBattle.GetContenderIndex(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);
            var currentBattleContender = battleContenderIndex < 0 ? default : presentationBattle.Contenders.Data[battleContenderIndex];

            var failureFlags = UIBattleActionsFailureFlags.None;
            BattleActionsUtils.FillBattleContenderActionFailureFlags(presentationBattle, ref currentBattleContender, UIBattleActionsType.LocateCapturePoint, ref failureFlags);
            if (locateCapturePointButton.UpdateVisibility(failureFlags) == false) { return; }
            locateCapturePointButton.SetInteractive(failureFlags == UIBattleActionsFailureFlags.None);
            locateCapturePointButton.SetFailures(failureFlags);
        }

        /// <summary>
        /// The warning is hidden first and shown only when every check passes: the arena has a
        /// capture point, a contender round is running, the local empire is involved, it does not
        /// hold the first point, and it is the point's originator.
        /// </summary>
        private void RefreshCapturePointWarning(PresentationBattle presentationBattle)
        {
            this.capturePointWarning.VisibleSelf = false;
            if ((presentationBattle.Arena.CapturePoints?.Length ?? 0) <= 0) { return; }
            if (presentationBattle.CurrentBattleState != PresentationBattleStatus.ContenderRound) { return; }
            if (cache.LocalEmpireRole == BattleGroupRoleType.Undefined) { return; }
            ref var capturePoint = ref presentationBattle.Arena.CapturePoints[0];
            if (cache.LocalEmpireRole == capturePoint.OwnerGroup) { return; }
            if (Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex != capturePoint.OriginatorEmpireIndex) { return; }
            // For turn 2, round 6 gives 3 - (6 + 1 - 6) + 1 = 3 and round 8 gives 3 - (9 - 6) + 1
            // = 1, so the count falls by one per round within a three-round turn.
            int capturePointIdleTurnCount = 3 - (presentationBattle.CurrentRound + 1 - 3 * presentationBattle.CurrentTurn) + 1;
            this.capturePointWarningTooltip.Message = Utils.TextUtils.Localize("%BattleScreenCapturePointWarningDescription", (float)capturePointIdleTurnCount);
            this.capturePointWarning.VisibleSelf = true;
        }

        /// <summary>
        /// Orders the two combat strengths by the cache's side roles, then sets the label text and
        /// the gauge from them.
        /// </summary>
        private void RefreshStrengthsGauge(PresentationBattle presentationBattle)
        {
            FixedPoint leftStrength = FixedPoint.Zero, rightStrength = FixedPoint.Zero;
            presentationBattle.GetCombatStrength(out leftStrength, out rightStrength);

            // make sure the left value always refer to the left group
            FixedPoint gaugeLeft = cache.LeftRoleType == BattleGroupRoleType.Left ? rightStrength : leftStrength;
            // make sure the right value always refer to the right group
            FixedPoint gaugeRight = cache.RightRoleType == BattleGroupRoleType.Left ? rightStrength : leftStrength;

            // Counted as even when the ratio is within 10%: 105 against 100 gives |1.05 - 1| =
            // 0.05, so even; 120 against 100 gives 0.2, so not even. A right value of zero skips
            // the division and is never even, so with both at zero an involved empire reads Weaker
            // and an onlooker sees the right leader named as stronger.
            bool areValuesEqual = gaugeRight > FixedPoint.Zero && FixedPoint.Abs(gaugeLeft / gaugeRight - 1) < (FixedPoint)0.1f;
            // Involved empires get wording based on the left gauge value against the right;
            // onlookers get either a both-even text or the name of the leader of the stronger
            // side.
            if (cache.LocalEmpireRole != BattleGroupRoleType.Undefined)
            {
                this.strengthLabel.Text = areValuesEqual == true 
                    ? Utils.TextUtils.Localize("%BattleOutcomeYourSideEven") 
                    : gaugeLeft > gaugeRight 
                        ? Utils.TextUtils.Localize("%BattleOutcomeYourSideStronger") 
                        : Utils.TextUtils.Localize("%BattleOutcomeYourSideWeaker");
            }
            else
            {
                if (areValuesEqual == true)
                {
                    this.strengthLabel.Text = Utils.TextUtils.Localize("%BattleOutcomeBothSideEven");
                }
                else
                {
                    int strongerEmpireIndex = gaugeLeft > gaugeRight
                        ? cache.LeftLeaderEmpireIndex
                        : cache.RightLeaderEmpireIndex;
                    string empireName = Utils.GameUtils.GetEmpireName(strongerEmpireIndex, EmpireColor.Self);
                    this.strengthLabel.Text = Utils.TextUtils.Localize("%BattleOutcomeEmpireSideStronger", empireName);
                }
            }

            strengthGauge.Refresh(cache.LeftLeaderEmpireIndex, gaugeLeft, cache.RightLeaderEmpireIndex, gaugeRight);
            strengthGauge.RefreshBottomCornerRadius(gaugeLeft, gaugeRight, this.strengthGaugeCornerRadius, this.strengthGaugeCornerRadius);
        }

        /// <summary>
        /// The effects are worked out again only when the playing empire index changes; a change of
        /// battle state with the same empire leaves them as they are. A side's effect runs only
        /// during a contender round in which that side's leader is the playing empire.
        /// </summary>
        private void RefreshFX(PresentationBattle battle)
        {
            if (this.currentPlayingEmpire == battle.CurrentPlayingEmpireIndex) { return; }
            this.currentPlayingEmpire = battle.CurrentPlayingEmpireIndex;

            bool isLeftSideTurnActive = battle.CurrentBattleState == PresentationBattleStatus.ContenderRound && leftSide.LeaderEmpireIndex == battle.CurrentPlayingEmpireIndex;
            bool isRightSideTurnActive = battle.CurrentBattleState == PresentationBattleStatus.ContenderRound && rightSide.LeaderEmpireIndex == battle.CurrentPlayingEmpireIndex;
            FXUtils.StartOrStopFX(this.leftSideTurnFX, isLeftSideTurnActive, ref this.isLeftSideTurnFXPlaying);
            FXUtils.StartOrStopFX(this.rightSideTurnFX, isRightSideTurnActive, ref this.isRightSideTurnFXPlaying);
        }

        private void CloseButton_LeftClick(IUIButton source)
        {
            PresentationCursorController.ChangeToDefaultCursor();
        }

        /// <summary>
        /// Does nothing while the cached position is invalid, which is the case when the arena had
        /// no capture point at the last refresh. Otherwise it focuses the camera on the first point
        /// with the (0.5, 0.5) pass target at the current zoom ratio.
        /// </summary>
        private void LocateCapturePointButton_LeftClick()
        {
            if (cache.CapturePointPosition.IsWorldPositionValid() == false) { return; }
            var passTarget = new Vector2(.5f, .5f);
            PresentationCameraController.FocusCameraAt(cache.CapturePointPosition, passTarget, PresentationCameraController.ZoomRatio);
        }

        /// <summary>
        /// Snapshot, taken at Bind, of the side roles, their leader empires and the local empire's
        /// role, plus two values that are updated on each Refresh.
        /// </summary>
        private struct PresentationBattleCache
        {
            /// <summary>
            /// Undefined roles and -1 leaders make IsValid false, and the invalid capture point
            /// position makes the locate click do nothing.
            /// </summary>
            public static readonly PresentationBattleCache Invalid = new PresentationBattleCache()
            {
                LeftRoleType = BattleGroupRoleType.Undefined,
                LeftLeaderEmpireIndex = -1,
                RightRoleType = BattleGroupRoleType.Undefined,
                RightLeaderEmpireIndex = -1,
                LocalEmpireRole = BattleGroupRoleType.Undefined,
                CapturePointPosition = WorldPosition.Invalid
            };

            public BattleGroupRoleType LeftRoleType;
            public int LeftLeaderEmpireIndex;
            public BattleGroupRoleType RightRoleType;
            public int RightLeaderEmpireIndex;
            public BattleGroupRoleType LocalEmpireRole;
            public bool CanEndDeployment;
            public WorldPosition CapturePointPosition;

            /// <summary>
            /// Reads the local empire's role and both sides' roles and leaders. The two per-refresh
            /// fields stay invalid and false until Refresh runs.
            /// </summary>
            public PresentationBattleCache(PresentationBattle battle)
            {
                int localEmpireIndex = Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex;
                this.LocalEmpireRole = battle.GetRoleFor(localEmpireIndex);
                this.LeftRoleType = battle.GetLeftSideRole();
                this.LeftLeaderEmpireIndex = battle.GetRoleLeaderEmpireIndex(this.LeftRoleType);
                this.RightRoleType = battle.GetRightSideRole();
                this.RightLeaderEmpireIndex = battle.GetRoleLeaderEmpireIndex(this.RightRoleType);
                this.CapturePointPosition = WorldPosition.Invalid;
                this.CanEndDeployment = false;
            }

            /// <summary>
            /// True only when both sides have a defined role and a non-negative leader index.
            /// </summary>
            public bool IsValid => this.LeftRoleType != BattleGroupRoleType.Undefined && this.LeftLeaderEmpireIndex >= 0
                && this.RightRoleType != BattleGroupRoleType.Undefined && this.RightLeaderEmpireIndex >= 0;

            /// <summary>
            /// The deployment flag is forced true by the CanAlwaysEndDeployment cheat. The position
            /// is that of the first capture point, or Invalid when the arena has none or a null
            /// array.
            /// </summary>
            public void Refresh(PresentationBattle battle)
            {
                this.CanEndDeployment = BattleDebug.GetCheat(BattleCheatType.CanAlwaysEndDeployment)
                    || battle.CanEndDeployment(Snapshots.GameSnapshot.PresentationData.LocalEmpireInfo.EmpireIndex);

                int numberOfCapturePoints = battle.Arena.CapturePoints?.Length ?? 0;
                this.CapturePointPosition = numberOfCapturePoints > 0 ? battle.Arena.CapturePoints[0].Position : WorldPosition.Invalid;
            }
        }
    }
}
