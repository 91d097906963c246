/*
 * Shows the turn and round labels and a strip of capsules, one per turn, each marked as past,
 * current or upcoming. DoPostLoad reserves ten capsules and must run before Refresh. Refresh fills
 * the labels, then RefreshCapsules marks the strip after EnsureCapsulesCount has grown the pool
 * and hidden unused capsules. ShouldShow limits the strip to contender rounds, result
 * acknowledgment and the wait for a new turn.
 */
using System;
using System.Collections;
using Cyrotor.Mercury.Presentation;
using static Cyrotor.Mercury.Presentation.Presentation;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
    public class BattleScreen_BattleTurns : UIShowable
    {
		[SerializeField]
        private UILabel roundLabel;
        [SerializeField]
        private UILabel turnLabel;
        [SerializeField]
        private UITransform capsulesGroup;
        [SerializeField]
        private BattleTurnCapsuleWidget capsuleSample;

        [NonSerialized]
        private BattleTurnCapsuleWidget[] allCapsules;


        public bool ShouldShow(PresentationBattle battle)
        {
            return battle.CurrentBattleState == PresentationBattleStatus.ContenderRound
                || battle.CurrentBattleState == PresentationBattleStatus.ResultAcknowledge
                || battle.CurrentBattleState == PresentationBattleStatus.WaitForTurnBegin;
        }

        public IEnumerator DoPostLoad()
        {
            yield return this.capsulesGroup.DoReserveChildren(10, this.capsuleSample.transform, "Item");
            this.allCapsules = this.capsulesGroup.GetComponentsInChildren<BattleTurnCapsuleWidget>();
        }

        public void PreUnload()
        {
            this.allCapsules = null;
        }

        public void Refresh(PresentationBattle battle, bool instant)
        {
            // Rounds are grouped three per turn: round 7 gives 7 % 3 = 1, shown as 2/3. The turn
            // label shows CurrentTurn + 1 over MaximumTurn.
            int roundWithinTurn = battle.CurrentRound % 3;
            this.turnLabel.Text = Utils.FormatUtils.FormatDuration(Utils.FormatUtils.FormatRatio(battle.CurrentTurn + 1, battle.MaximumTurn));
            this.roundLabel.Text = Utils.TextUtils.Localize("%BattlePhaseRound", Utils.FormatUtils.FormatRatio(roundWithinTurn + 1, 3));

            // While waiting for the next turn, the next turn's capsule is marked with no playing
            // empire and left collapsed.
            if (battle.CurrentBattleState == PresentationBattleStatus.WaitForTurnBegin)
            {
                this.RefreshCapsules(battle.CurrentTurn + 1, 0, battle.MaximumTurn, -1, false, instant);
                return;
            }

            this.RefreshCapsules(battle.CurrentTurn, roundWithinTurn, battle.MaximumTurn, battle.CurrentPlayingEmpireIndex, true, instant);
        }

        /// <summary>
        /// Capsules before currentTurn are reset as finished and collapsed. The capsule at
        /// currentTurn is set or reset and expanded as asked. The rest up to the maximum are reset
        /// and collapsed without instant. currentTurn must be below the pool size, which
        /// EnsureCapsulesCount makes at least maxNumberOfTurn.
        /// </summary>
        private void RefreshCapsules(int currentTurn, int roundWithinTurn, int maxNumberOfTurn, int playingEmpireIndex, bool expand, bool instant = false)
        {
            this.EnsureCapsulesCount(maxNumberOfTurn);

            int i;
            for (i = 0; i < currentTurn; i++)
            {
                this.allCapsules[i].ResetCurrentTurn(true);
                this.allCapsules[i].Expand(false, instant);
            }

            if (playingEmpireIndex >= 0)
            {
                this.allCapsules[i].SetCurrentTurn(roundWithinTurn, playingEmpireIndex);
            }
            else
            {
                this.allCapsules[i].ResetCurrentTurn(false);
            }
            this.allCapsules[i].Expand(expand, instant);
            i++;

            for (; i < maxNumberOfTurn; i++)
            {
                this.allCapsules[i].ResetCurrentTurn(false);
                this.allCapsules[i].Expand(false, false);
            }
        }

        /// <summary>
        /// The pool only grows. With ten capsules and a maximum of 12, it is reserved up to 12 and
        /// read again; with a maximum of 6, capsules 0 to 5 are shown and 6 to 9 are hidden.
        /// </summary>
        private void EnsureCapsulesCount(int maxNumberOfTurns)
        {
            if (maxNumberOfTurns > this.allCapsules.Length)
            {
                this.capsulesGroup.ReserveChildren(maxNumberOfTurns, this.capsuleSample.transform, "Item");
                this.allCapsules = this.capsulesGroup.GetComponentsInChildren<BattleTurnCapsuleWidget>();
            }

            int lastIndexInList = this.allCapsules.Length;

            int i;
            for (i = 0; i < maxNumberOfTurns; i++)
            {
                this.allCapsules[i].UITransform.VisibleSelf = true;
            }

            for (; i < lastIndexInList; i++)
            {
                this.allCapsules[i].UITransform.VisibleSelf = false;
            }
        }
    }
}
