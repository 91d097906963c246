/*
 * Shows a pin for one battle: a companion panel with both sides' icons, state and strength gauge,
 * optional top labels for the round count and siege progress, a battle line, and turn effects for
 * the side now playing. Bind caches the left and right roles and the leader data in a
 * BattlePinCompagnonInfo and hands it to the companion. Each Refresh recomputes strengths, labels,
 * effects and visibility from PresentationInfo and the game snapshot, then pushes the same info
 * struct back to the companion. Unbind resets that cached state and stops the effects so the pin
 * can be bound again. Hovering the pin button selects the arena, and clicking either button
 * switches to the battle report cursor.
 */
using Cyrotor.Mercury.UI.Helpers;
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.Mercury.Data.Simulation;
    using Cyrotor.Mercury.Data.UI;
    using Cyrotor.Mercury.Interop;
    using Cyrotor.Mercury.Presentation;
    using Cyrotor.Mercury.Simulation;
    using Cyrotor.Mercury.UI.UIFx;
    using Cyrotor.UI;
    using Cyrotor.UI.Animations.Scene;
    using Cyrotor.UI.Interactables;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Windows;
    using System;
    using UnityEngine;

    public class BattlePin : Pin<PresentationBattle>
    {
        /// <summary>
        /// Rounds per turn for the rounds label; the displayed count cycles from 1 to 3 using the
        /// battle's running round number.
        /// </summary>
        private const int CombatRoundPerTurnMax = 3;

        [SerializeField, Header("Pin Group")]
        private UITransform pinGroup = null;

        [SerializeField]
        private UIButton pinButton = null;

        [SerializeField]
        private UIButton openButton = null;

        [SerializeField]
        private BattlePinCompagnon battlePinCompagnon = null;

        [SerializeField]
        private StyleAdditionalTagListeners additionalTagsListeners;

        #region Top Labels
        [SerializeField, Header("Top Labels")]
        private UIShowable topLabelsShowable = null;

        [SerializeField]
        private UILabel roundsLabel = null;

        [SerializeField]
        private UILabel nextSiegeEngineLabel = null;

        [SerializeField]
        private UILabel nextMilitiaFatigueLabel = null;
        #endregion

        #region Line
        [SerializeField, Header("PinLine")]
        private UITransform pinLine = null;

        [SerializeField]
        private UIShowable pinLineShowable = null;
        #endregion

        #region FX
        [SerializeField, Header("FX")]
        private UIFxRenderer leftSideTurnFX = null;

        [SerializeField]
        private UIFxRenderer rightSideTurnFX = null;
        #endregion

        /// <summary>
        /// Role shown on each side; Invalid until Bind, then re-read on every Refresh.
        /// </summary>
        private BattleGroupRoleType leftGroupRoleType = BattleGroupRoleType.Invalid;
        private BattleGroupRoleType rightGroupRoleType = BattleGroupRoleType.Invalid;
        /// <summary>
        /// Passed by ref to the companion. Bind fills the leader data, RefreshCompagnon fills
        /// strengths and state, and the companion rejects a refresh whose leader indices differ
        /// from those it was bound with.
        /// </summary>
        private BattlePinCompagnonInfo battlePinCompagnonInfo = BattlePinCompagnonInfo.Invalid;

        /// <summary>
        /// Every UILabel under the top-labels showable, gathered in PostLoad; it is null before
        /// load and after PreUnload, and UpdateTopLabelsVisibility treats null as no labels.
        /// </summary>
        [NonSerialized]
        private UILabel[] topLabels = null;

        /// <summary>
        /// Passed by ref to FXUtils.StartOrStopFX together with the wanted state of each side's
        /// turn effect.
        /// </summary>
        private bool isLeftSideTurnFXPlaying = false;
        private bool isRightSideTurnFXPlaying = false;

        /// <summary>
        /// Playing-empire index the effects were last computed for; -1 makes the first RefreshFX
        /// after Unbind recompute, unless the current index is also -1.
        /// </summary>
        private int currentPlayingEmpire = -1;

        public UITransform PinGroup => pinGroup;
        public UITransform PinLine => pinLine;
        public override bool AlwaysOnForeground => true;


        /// <summary>
        /// Rebuilds the tag set from scratch: every additional tag is cleared, Highlighted is added
        /// only when requested, and ApplyTags then applies the result with the same instant flag.
        /// </summary>
        public void HighlightPin(bool highlight, bool instant = false)
        {
            this.additionalTagsListeners.ClearTags(false, instant);

            if (highlight)
            {
                this.additionalTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Highlighted, false, instant);
            }

            this.additionalTagsListeners.ApplyTags(instant);
        }

        /// <summary>
        /// Top labels are collected once here; UpdateTopLabelsVisibility reads this array on every
        /// hover and refresh.
        /// </summary>
        public override void PostLoad(PinsSubset_Old<PresentationBattle> pinsSubset)
        {
            base.PostLoad(pinsSubset);

            topLabels = this.topLabelsShowable.transform.GetComponentsInChildren<UILabel>();
        }

        public override void PreUnload()
        {
            topLabels = null;

            base.PreUnload();
        }

        /// <summary>
        /// Leader indices and army flags are set only here. The companion's check in Refresh needs
        /// them to stay equal to what BattlePinCompagnon.Bind received, so later refreshes leave
        /// them untouched.
        /// </summary>
        public override void Bind(PresentationBattle presentationBattle)
        {
            base.Bind(presentationBattle);

            leftGroupRoleType = presentationBattle.GetLeftSideRole();
            rightGroupRoleType = presentationBattle.GetRightSideRole();

            battlePinCompagnonInfo.LeftLeaderEmpireIndex = presentationBattle.GetRoleLeaderEmpireIndex(leftGroupRoleType);
            battlePinCompagnonInfo.LeftLeaderArmyFlags = PresentationUtils.MilitaryForce.GetRoleArmyFlags(leftGroupRoleType, PresentationInfo);
            battlePinCompagnonInfo.RightLeaderEmpireIndex = presentationBattle.GetRoleLeaderEmpireIndex(rightGroupRoleType);
            battlePinCompagnonInfo.RightLeaderArmyFlags = PresentationUtils.MilitaryForce.GetRoleArmyFlags(rightGroupRoleType, PresentationInfo);

            battlePinCompagnon.Bind(ref battlePinCompagnonInfo);
        }

        /// <summary>
        /// Roles and info go back to Invalid before the base unbind, so a later Bind starts clean.
        /// Effects are stopped through the same ref flags that RefreshFX uses.
        /// </summary>
        public override void Unbind()
        {
            leftGroupRoleType = BattleGroupRoleType.Invalid;
            rightGroupRoleType = BattleGroupRoleType.Invalid;
            battlePinCompagnonInfo = BattlePinCompagnonInfo.Invalid;

            battlePinCompagnon.Unbind();

            FXUtils.StartOrStopFX(leftSideTurnFX, false, ref isLeftSideTurnFXPlaying);
            FXUtils.StartOrStopFX(rightSideTurnFX, false, ref isRightSideTurnFXPlaying);

            this.currentPlayingEmpire = -1;

            base.Unbind();
        }

        /// <summary>
        /// Matches by BattleGuid rather than by reference, so a different PresentationBattle object
        /// for the same battle counts as bound; null is never bound.
        /// </summary>
        public override bool IsBoundTo(PresentationBattle presentationBattle)
        {
            if (presentationBattle == null)
            {
                return false;
            }

            return PresentationInfo.BattleGuid == presentationBattle.BattleGuid;
        }

        /// <summary>
        /// Buttons are loaded if needed before their events are subscribed; Unload removes exactly
        /// these four handlers.
        /// </summary>
        protected override void Load()
        {
            pinButton.LoadIfNecessary();
            openButton.LoadIfNecessary();

            base.Load();

            this.pinButton.LeftClick += this.PinButton_LeftClick;
            this.pinButton.MouseEnter += this.PinButton_MouseEnter;
            this.pinButton.MouseLeave += this.PinButton_MouseLeave;
            this.openButton.LeftClick += this.OpenButton_LeftClick;

            additionalTagsListeners.Reload();
        }

        protected override void Unload()
        {
            this.pinButton.LeftClick -= this.PinButton_LeftClick;
            this.pinButton.MouseEnter -= this.PinButton_MouseEnter;
            this.pinButton.MouseLeave -= this.PinButton_MouseLeave;

            openButton.LeftClick -= this.OpenButton_LeftClick;

            additionalTagsListeners.Unload();

            base.Unload();
        }

        /// <summary>
        /// Editor validation reloads the tag listeners only once the pin is loaded, since Load does
        /// the first reload itself.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();

            if (!Loaded)
            {
                return;
            }

            additionalTagsListeners.Reload();
        }

        protected override void OnBeginShow(bool instant)
        {
            base.OnBeginShow(instant);

            // The pin's own height is matched to the pin group, then config-driven state is
            // applied instantly so the pin appears without animating.
            UITransform.Height = PinGroup.Height;
            this.RefreshPinState(true);
        }

        protected override void OnBeginHide(bool instant)
        {
            base.OnBeginHide(instant);

            this.topLabelsShowable.Hide(instant);
        }

        #region Refresh
        protected override void Refresh()
        {
            // Refresh properties.
            base.Refresh();

            // Roles are re-read on every refresh; the leader indices in the companion info are
            // not.
            leftGroupRoleType = PresentationInfo.GetLeftSideRole();
            rightGroupRoleType = PresentationInfo.GetRightSideRole();

            this.RefreshCompagnon();
            this.RefreshRounds();
            this.RefreshSiegeProgress();
            this.RefreshFX();
            // This runs last so the top-label check sees the VisibleSelf values that RefreshRounds
            // and RefreshSiegeProgress just set.
            this.RefreshPinState(false);
        }

        private void RefreshCompagnon()
        {
            PresentationInfo.GetCombatStrength(out FixedPoint defenderCombatStrength, out FixedPoint attackerCombatStrength);

            // Strengths come back as defender and attacker. Each side takes the attacker value
            // only when its role is Attacker, and the defender value otherwise.
            battlePinCompagnonInfo.LeftGroupCombatStrength = leftGroupRoleType == BattleGroupRoleType.Attacker ? attackerCombatStrength : defenderCombatStrength;
            battlePinCompagnonInfo.RightGroupCombatStrength = rightGroupRoleType == BattleGroupRoleType.Attacker ? attackerCombatStrength : defenderCombatStrength;

            // The state mapper may be null; the companion then shows an error title and no state
            // icon.
            battlePinCompagnonInfo.StateUIMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(PresentationInfo.CurrentBattleState);

            battlePinCompagnon.Refresh(ref battlePinCompagnonInfo);
        }

        private void RefreshRounds()
        {
            // Visibility relies on the numeric order of PresentationBattleStatus: only states
            // valued at or above Looting show the rounds label.
            bool visible = (int)PresentationInfo.CurrentBattleState >= (int)PresentationBattleStatus.Looting;

            roundsLabel.UITransform.VisibleSelf = visible;

            if (!visible)
            {
                return;
            }

            // Maps the running round to a position within the turn. For example, CurrentRound 4
            // gives 4 % 3 + 1 = 2, shown as 2 of 3, and CurrentRound 2 gives 3. Mathf.Min caps the
            // result at 3.
            int roundCount = Mathf.Min(PresentationInfo.CurrentRound % CombatRoundPerTurnMax + 1, CombatRoundPerTurnMax);
            string ratioLabel = FormatUtils.FormatRatio(roundCount, CombatRoundPerTurnMax);

            roundsLabel.Text = TextUtils.Localize("%BattlePinRoundsFormat", ratioLabel, true);
        }

        private void RefreshSiegeProgress()
        {
            // Both labels start hidden on every refresh and only the helpers below show them
            // again, so a battle that stops sieging clears them.
            nextSiegeEngineLabel.UITransform.VisibleSelf = false;
            nextMilitiaFatigueLabel.UITransform.VisibleSelf = false;

            if (PresentationInfo.SiegeInfoIndex < 0 ||
                PresentationInfo.CurrentBattleState != PresentationBattleStatus.Sieging)
            {
                return;
            }

            // Ref locals read the snapshot's siege entry and besieger empire entry in place,
            // without copying the structs; negative siege indices were already rejected above.
            ref SiegeInfo siegeInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.SiegeInfo.Data[PresentationInfo.SiegeInfoIndex];
            ref EmpireInfo besiegerEmpireInfo = ref Cyrotor.Mercury.Interop.Snapshots.GameSnapshot.PresentationData.EmpireInfo[siegeInfo.BesiegerEmpireIndex];

            RefreshNextSiegeEngine(ref siegeInfo, ref besiegerEmpireInfo);
            RefreshNextMilitiaFatigue(ref siegeInfo);
        }

        private void RefreshNextSiegeEngine(ref SiegeInfo siegeInfo, ref EmpireInfo besiegerEmpireInfo)
        {
            StaticString availableSiegeUnitName = besiegerEmpireInfo.AvailableSiegeUnit.UnitDefinitionName;

            // If the besieger has no siege unit available, the label stays hidden.
            if (StaticString.IsNullOrEmpty(availableSiegeUnitName))
            {
                return;
            }

            PresentationUtils.MilitaryForce.GetSiegeEnginesInfo(ref siegeInfo, ref besiegerEmpireInfo, PresentationInfo,
                                                                out int siegeEngineCountInArmy, 
                                                                out int siegeEngineCountInCity,
                                                                out int siegeEngineToBuildCount, 
                                                                out int siegeEngineToBuildCooldown);

            // A -1 in either the count or the cooldown keeps the label hidden.
            bool visible = siegeEngineToBuildCount != -1 && siegeEngineToBuildCooldown != -1;

            nextSiegeEngineLabel.UITransform.VisibleSelf = visible;

            if (!visible)
            {
                return;
            }

            UnitDefinition siegeUnitDefinition = GameUtils.MilitaryForce.GetUnitDefinition(availableSiegeUnitName);
            // If the unit class has no UI mapper, the label shows diagnostic text in place of the
            // symbol.
            string unitClassSymbol = DataUtils.GetUIMapper(siegeUnitDefinition.UnitClassName)?.Symbol ?? $"MissingUIMapper for UnitClass '{siegeUnitDefinition.UnitClassName}'.";
            string icon = $"{FormatUtils.FormatAmount(siegeEngineToBuildCount, true)} {unitClassSymbol}";

            nextSiegeEngineLabel.Text = TextUtils.Localize("%BattlePinNextSiegeEngineFormat", icon, FormatUtils.FormatDuration(siegeEngineToBuildCooldown, true));
        }

        private void RefreshNextMilitiaFatigue(ref SiegeInfo siegeInfo)
        {
            StaticString militiaName = siegeInfo.MilitiaDefinitionName;

            if (StaticString.IsNullOrEmpty(militiaName))
            {
                return;
            }

            PresentationUtils.MilitaryForce.GetMilitiaFatigueInfo(ref siegeInfo, PresentationInfo,
                                                                  out int militiaAtMax,
                                                                  out int militiaAtZero,
                                                                  out int militiaToRegain,
                                                                  out int militiaToRegainCooldown);

            // This query uses int.MinValue, not -1, as its no-value marker for both the count and
            // the cooldown.
            bool visible = militiaToRegain != int.MinValue && militiaToRegainCooldown != int.MinValue;

            nextMilitiaFatigueLabel.UITransform.VisibleSelf = visible;

            if (!visible)
            {
                return;
            }

            UnitDefinition milition = GameUtils.MilitaryForce.GetUnitDefinition(militiaName);
            string unitClassSymbol = DataUtils.GetUIMapper(milition.UnitClassName)?.Symbol ?? $"MissingUIMapper for UnitClass '{milition.UnitClassName}'.";
            string icon = $"{FormatUtils.FormatAmount(militiaToRegain, true)} {unitClassSymbol}";

            nextMilitiaFatigueLabel.Text = TextUtils.Localize("%BattlePinNextMilitiaFatigueFormat", icon, FormatUtils.FormatDuration(militiaToRegainCooldown, true));
        }

        private void RefreshFX()
        {
            // Effects are recomputed only when the playing empire index changes; a change of
            // battle state while the same empire plays does not rerun this.
            if (currentPlayingEmpire == PresentationInfo.CurrentPlayingEmpireIndex)
            {
                return;
            }

            this.currentPlayingEmpire = PresentationInfo.CurrentPlayingEmpireIndex;

            int leftSideLeaderEmpireIndex = PresentationInfo.GetRoleLeaderEmpireIndex(this.leftGroupRoleType);
            int rightSideLeaderEmpireIndex = PresentationInfo.GetRoleLeaderEmpireIndex(this.rightGroupRoleType);

            // A side's effect plays only during a ContenderRound, and only when that side's role
            // leader is the empire now playing. Both flags are false when neither leader is
            // playing.
            bool leftSidePlaying = PresentationInfo.CurrentBattleState == PresentationBattleStatus.ContenderRound && leftSideLeaderEmpireIndex == PresentationInfo.CurrentPlayingEmpireIndex;
            bool rightSidePlaying = PresentationInfo.CurrentBattleState == PresentationBattleStatus.ContenderRound && rightSideLeaderEmpireIndex == PresentationInfo.CurrentPlayingEmpireIndex;

            FXUtils.StartOrStopFX(this.leftSideTurnFX, leftSidePlaying, ref this.isLeftSideTurnFXPlaying);
            FXUtils.StartOrStopFX(this.rightSideTurnFX, rightSidePlaying, ref this.isRightSideTurnFXPlaying);
        }

        private void RefreshPinState(bool instant = false)
        {
            BattlePinsConfig.Flags configFlags = this.GetPinsConfig<BattlePinsConfig>().ConfigFlags;

            this.battlePinCompagnon.RefreshPinState(configFlags, instant);
            this.pinLineShowable.UpdateVisibility(BattlePinsConfig.ContainsFlags(configFlags, BattlePinsConfig.Flags.DrawBattleLine), false);

            // Hover is tested against the live mouse position, so the top labels also show when
            // the pin is shown or refreshed under a cursor that has not moved, with no MouseEnter
            // event.
            bool mouseHovering = this.pinButton.Contains(InputUtils.GetUIGlobalMousePosition());
            this.UpdateTopLabelsVisibility(mouseHovering, instant);
        }

        /// <summary>
        /// Showing needs at least one top label with VisibleSelf set. With none, or with no labels
        /// loaded, the group stays hidden even while hovered. Hiding always goes through.
        /// </summary>
        private void UpdateTopLabelsVisibility(bool visible, bool instant = false)
        {
            if (visible)
            {
                bool anyTopLabelVisible = false;

                for (int index = 0, count = this.topLabels?.Length ?? 0; index < count; ++index)
                {
                    if (topLabels[index].UITransform.VisibleSelf)
                    {
                        anyTopLabelVisible = true;
                        break;
                    }
                }

                visible = visible && anyTopLabelVisible;
            }

            this.topLabelsShowable.UpdateVisibility(visible, instant);
        }
        #endregion

        #region Callbacks        
        /// <summary>
        /// Both buttons lead here and switch the cursor to the battle report for this battle's
        /// guid.
        /// </summary>
        private void OpenBattlePin()
        {
            Presentation.PresentationCursorController.ChangeToBattleReportCursor(PresentationInfo.BattleGuid);
        }

        private void PinButton_LeftClick(IUIButton button)
        {
            OpenBattlePin();
        }

        private void PinButton_MouseEnter(IUIControl button, Vector2 mousePos)
        {
            this.PresentationInfo.DisplayArenaAsSelected(true, true);
            this.UpdateTopLabelsVisibility(true);
        }

        /// <summary>
        /// PresentationInfo may be null here; the arena selection is then left alone and the top
        /// labels hide instantly.
        /// </summary>
        private void PinButton_MouseLeave(IUIControl button, Vector2 mousePos)
        {
            if (this.PresentationInfo != null)
            {
                this.PresentationInfo.DisplayArenaAsSelected(false, false);
            }

            this.UpdateTopLabelsVisibility(false, this.PresentationInfo == null);
        }

        private void OpenButton_LeftClick(IUIButton button)
        {
            OpenBattlePin();
        }
        #endregion
    }
}
