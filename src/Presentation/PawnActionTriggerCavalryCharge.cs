/*
 * Pawn action that plays a cavalry charge from the acting pawn onto a defender and resolves who
 * dies. Start validates and copies the outcome flags; the first update primes the defender's
 * animator, picks a charge variant from the movement type and starts the charge. If the attacker
 * survives, OnChargeCompleted kills or hits the defender and ends the action. If the attacker
 * dies, the defender attacks back, the attacker is killed at a set point in that attack, and the
 * action waits for it to finish. localPawnActionState selects each update's step.
 */
using UnityEngine;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Terrain;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionTriggerCavalryCharge : PawnAction
    {
        /// <summary>
        /// UpdatePawnAction acts on WaitForStart, WaitForDefenderAttack and
        /// WaitForDefenderAttackCompletion; WaitForChargeCompletion is advanced by the charge
        /// callback and End is set by OnPawnActionEnd.
        /// </summary>
        private enum PawnActionTriggerChargeState
        {
            None,
            WaitForStart,
            WaitForChargeCompletion,
            WaitForDefenderAttack,
            WaitForDefenderAttackCompletion,
            End,
        }

        private PresentationPawn defender;

        /// <summary>
        /// Outcome flags copied from the parameters in Start; they choose between the
        /// surviving-attacker path in OnChargeCompleted and the defender counterattack path.
        /// </summary>
        private bool chargeAttackerDies;

        private bool chargeDefenderDies;

        /// <summary>
        /// True when the parameters say so or when the attacker dies, since the counterattack path
        /// drives the defender either way.
        /// </summary>
        private bool isDefenderAvailable;

        /// <summary>
        /// Set by the defender attack callbacks and read by the two waiting steps.
        /// </summary>
        private bool hasDefenderAttackStarted;

        private bool hasDefenderAttackCompleted;

        /// <summary>
        /// True when the defender cannot use a prepared attack; selects both the state machine used
        /// for the counterattack and the normalized kill time.
        /// </summary>
        private bool useTargetRLUDS;

        /// <summary>
        /// Animator state hash seen on the previous poll in WaitForDefenderAttack; 0 means nothing
        /// has been recorded since the defender attack started.
        /// </summary>
        private int previousAnimationHash;

        private PawnActionTriggerChargeState localPawnActionState;

        public override void StartPawnAction()
        {
            base.StartPawnAction();

            // Reset before the checks; each early exit below then moves it to End through the
            // OnPawnActionEnd override.
            localPawnActionState = PawnActionTriggerChargeState.None;

            if (Parameters == null)
            {
                OnPawnActionEnd();
                return;
            }
            var emitter = Parameters as PawnActionTriggerCavalryChargeParameters;
            if (emitter == null)
            {
                OnPawnActionEnd();
                return;
            }
            // A pawn whose AnimationCapabilitiesAny lacks the Charge flag ends here without
            // charging or touching the defender.
            if ((pawn.AnimationCapabilitiesAny & PawnAnimationCapability.Charge) == PawnAnimationCapability.None)
            {
                 OnPawnActionEnd();
                return;
            }

            defender = emitter.Defender;
            chargeAttackerDies = emitter.ChargeAttackerDies;
            chargeDefenderDies = emitter.ChargeDefenderDies;
            isDefenderAvailable = emitter.IsDefenderAvailable || chargeAttackerDies;

            // The charge itself starts on the next UpdatePawnAction, not here.
            localPawnActionState = PawnActionTriggerChargeState.WaitForStart;
        }

        public override void OnPawnActionEnd()
        {
            // Base end runs first; End then matches no case in UpdatePawnAction and fails the
            // WaitForChargeCompletion check in OnChargeCompleted, so later callbacks cannot end
            // the action again.
            base.OnPawnActionEnd();

            localPawnActionState = PawnActionTriggerChargeState.End;
        }

        public override void UpdatePawnAction()
        {
            base.UpdatePawnAction();

            // WaitForChargeCompletion has no case: it is advanced by the OnChargeCompleted
            // callback instead.
            switch (localPawnActionState)
            {
                case PawnActionTriggerChargeState.WaitForStart:
                    StartChargeSequence();
                    break;
                case PawnActionTriggerChargeState.WaitForDefenderAttack:
                    WaitForDefenderAttack();
                    break;
                case PawnActionTriggerChargeState.WaitForDefenderAttackCompletion:
                    WaitForDefenderAttackCompletion();
                    break;
            }
        }

        protected override void OnTimedOut()
        {
            battle.OnTimeOut();
            if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
            }
        }

        #region Charge Sequence

        private void StartChargeSequence()
        {
            // Parameters was type-checked in Start before the state left None, so this cast
            // matches that type.
            var parameters = Parameters as PawnActionTriggerCavalryChargeParameters;
            int ownerChoice = parameters.ForcedChoice;
            bool forceTargetChoice = parameters.SetTargetChoice;

            // Primes the defender's animator before the charge: a forced Choice when
            // SetTargetChoice is on and the value is not -1, and DefenseChoice 0 when it is idling
            // in defence.
            if (isDefenderAvailable || chargeAttackerDies)
            {
                if (forceTargetChoice)
                {
                    if (ownerChoice != -1)
                    {
                        defender.SetAnimationInt(AnimationVariableNames.Choice, ownerChoice, defender.FighterSubPawns, defender.FighterSubPawnsCount);
                    }
                }
                if (defender.AnimationMetaState == AnimationMetaState.IdleDefend)
                {
                    defender.SetAnimationInt(AnimationVariableNames.DefenseChoice, 0, defender.FighterSubPawns, defender.FighterSubPawnsCount);
                }
            }

            // There is no retry: if the animators are not ready, a surviving attacker is resolved
            // at once below and a dying attacker goes straight to the counterattack.
            if (pawn.ChargeFSM.IsAllAnimatorOnStateToStart(pawn.SubPawns))
            {

                // Charge variant by movement type: Slow 0, Standard 1, Fast 2, any other type 0.
                // ownerChoice is reused, so the forced defender choice no longer applies here.
                ownerChoice = 0;
                UnitMovementType movementType = pawn.MovementFSM.GetUnitMovementType();
                switch (movementType)
                {
                    case UnitMovementType.Slow:
                        ownerChoice = 0;
                        break;
                    case UnitMovementType.Standard:
                        ownerChoice = 1;
                        break;
                    case UnitMovementType.Fast:
                        ownerChoice = 2;
                        break;
                }

                pawn.SetAnimationInt(AnimationVariableNames.Choice, ownerChoice, pawn.SubPawns, pawn.SubPawnCount);

                // State is set before ChargeFSM.Start so that a completion callback, even one
                // fired during Start, sees WaitForChargeCompletion and ends the action.
                localPawnActionState = PawnActionTriggerChargeState.WaitForChargeCompletion;
                // Passes 0 when the defender dies, otherwise the controller's
                // CavalryHitOnChargePercent, as the last argument to ChargeFSM.Start.
                float chargePercentForHit = chargeDefenderDies? 0: PresentationChoreographyController.CavalryHitOnChargePercent;
                pawn.ChargeFSM.Start(pawn.SubPawns, OnChargeCompleted, false, false, chargePercentForHit);
            }
            else if (!chargeAttackerDies)
            {
                // A surviving attacker that cannot charge is resolved at once: the defender's
                // attack is stopped and OnChargeCompleted applies the kill or hit and ends the
                // action in this update.
                Diagnostics.LogWarning($"[PresentationChoreography] {pawn} TriggerCavalryCharge failed due to pawn unable to charge!");
                defender.AttackFSM.Stop();
                localPawnActionState = PawnActionTriggerChargeState.WaitForChargeCompletion;
                OnChargeCompleted(pawn);
            }

            // Overrides the state set above, so OnChargeCompleted will not end the action; the
            // defender's counterattack decides the end instead.
            if (chargeAttackerDies)
            {
                localPawnActionState = PawnActionTriggerChargeState.WaitForDefenderAttack;

                // A defender that cannot use a prepared attack answers through its RludsFSM;
                // otherwise running hit and protect reactions are stopped and a prepared attack is
                // started.
                useTargetRLUDS = !defender.CanUsePreparedAttack();
                bool wasHitting = defender.HitFSM.IsRunning;
                bool wasProtecting = defender.ProtectFSM.IsRunning;

                if (useTargetRLUDS)
                {
                    var attackerRelation = PresentationChoreographyController.GetRLUDSAttackChoice(defender, pawn);
                    defender.RludsFSM.Start(pawn, true, false, attackerRelation, -1, false, OnDefenderAttackStarted, OnDefenderAttackCompleted);
                }
                else
                {
                    if (wasHitting)
                    {
                        defender.HitFSM.Stop();
                    }
                    if (wasProtecting)
                    {
                        defender.ProtectFSM.Stop();
                    }
                    if (defender.IsRangedPawn)
                    {
                        PawnRangedFightSequence sequence = new PawnRangedFightSequence(defender, pawn, true, false, false, 0f);
                        // A ranged defender gets a new ranged fight sequence, replacing any
                        // earlier entry for the same defender instead of adding a second one.
                        if (PresentationChoreographyController.RangedFightSequencesByPawn.ContainsKey(defender))
                        {
                            PresentationChoreographyController.RangedFightSequencesByPawn[defender] = sequence;
                        }
                        else
                        {
                            PresentationChoreographyController.RangedFightSequencesByPawn.Add(defender, sequence);
                        }
                    }
                    if (!defender.AvoidPawnFacingStaticRotation)
                    {
                        defender.SetPawnToLook(pawn, PresentationChoreographyController.LookAtPawnDeltaAngle, RotationAnimationPolicy.NoAnimation);
                    }
                    defender.AttackFSM.Start(1, false, false, false, OnDefenderAttackStarted, OnDefenderAttackCompleted, false);
                }

            }

            // When the defender unit cannot retaliate, only the final look-at step is skipped;
            // everything above has already run.
            if (DefenderBattleUnit.CanRetaliate == false)
            {
                return;
            }
            // A dying attacker always makes the defender face it; otherwise facing depends on
            // AvoidUnitFacingStaticRotation, while the prepared-attack branch above checked
            // AvoidPawnFacingStaticRotation.
            if (chargeAttackerDies || !defender.AvoidUnitFacingStaticRotation)
            {
                defender.SetPawnToLook(pawn, PresentationChoreographyController.LookAtPawnDeltaAngle, RotationAnimationPolicy.NoAnimation);
            }
        }

        /// <summary>
        /// Charge callback; its parameter hides the pawn field, so the attacker is reached as
        /// this.pawn. Only the surviving-attacker outcome is applied here.
        /// </summary>
        private void OnChargeCompleted(PresentationPawn pawn)
        {
            if (!chargeAttackerDies)
            {
                if (chargeDefenderDies)
                {
                    // Death direction is 1 or 3, picked by a random sign from the defender's
                    // Random.
                    int direction = defender.Random.NextSign() > 0 ? 1 : 3;
                    PresentationChoreographyController.KillPawn(defender, this.pawn, true, direction);
                }
                else if (isDefenderAvailable)
                {
                    // A hit is triggered, from the attacker's position, only if one is not already
                    // playing.
                    if (!defender.HitFSM.IsRunning)
                    {
                        defender.DoTriggerHit(true, true, true, this.pawn.Transform.position);
                    }
                }
            }

            // Ends only on the surviving-attacker path; when the attacker dies the state is
            // WaitForDefenderAttack and the counterattack ends the action.
            if (localPawnActionState == PawnActionTriggerChargeState.WaitForChargeCompletion)
            {
                OnPawnActionEnd();
            }
        }

        private void OnDefenderAttackStarted(PresentationPawn pawn)
        {
            hasDefenderAttackStarted = true;
            // Clearing the hash restarts tracking, so the first poll in WaitForDefenderAttack only
            // records the current animator state.
            previousAnimationHash = 0;
        }

        private void OnDefenderAttackCompleted(PresentationPawn pawn)
        {
            hasDefenderAttackCompleted = true;
            // Completion without a prior start callback still applies the kill here, so the
            // attacker dies and the next update can end the action.
            if (!hasDefenderAttackStarted)
            {
                if (PresentationChoreographyAction.VerboseLog)
                {
                    Diagnostics.LogWarning($"[PresentationChoreography] {this.pawn} TriggerCavalryCharge OnDefenderAttackCompleted against {defender} called while OnDefenderAttackStarted has not!");
                }

                hasDefenderAttackStarted = true;
                OnDefenderAttack();
            }
        }

        private void WaitForDefenderAttack()
        {
            if (!hasDefenderAttackStarted)
            {
                return;
            }

            // Kill threshold in normalized animator time, taken from the RLUDS or prepared-attack
            // setting to match the branch StartChargeSequence used.
            float normalizeTime = useTargetRLUDS ? PresentationChoreographyController.RLUDSAttackDeathNormalizedTime : PresentationChoreographyController.PreparedAttackDeathNormalizedTime;

            // Only the first fighter sub-pawn's animator is sampled.
            var subPawn = defender.FighterSubPawns[0];
            var animator = subPawn.PawnAnimator;
            float currentNormalizeTime = animator.GetCurrentStateNormalizeTime();
            int currentAnimatorStateNameHash = animator.GetCurrentStateNameHash();

            // Waits while before the threshold in an unchanged state; a state change also kills.
            // E.g. threshold 0.4: poll at 0.1 stores hash H, poll at 0.3 with H waits, poll at
            // 0.05 with new hash G kills.
            if (currentNormalizeTime < normalizeTime)
            {
                if (currentAnimatorStateNameHash == previousAnimationHash || previousAnimationHash == 0)
                {
                    previousAnimationHash = currentAnimatorStateNameHash;
                    return;
                }
            }

            OnDefenderAttack();
        }

        private void OnDefenderAttack()
        {
            // The attacker is always killed first; the defender also dies only when the parameters
            // say so, and the action then ends at once.
            PresentationChoreographyController.KillPawn(pawn, defender, true);

            if (chargeDefenderDies)
            {
                // Death direction is 1 or 3, picked by a random sign from the defender's Random.
                int direction = defender.Random.NextSign() > 0 ? 1 : 3;
                PresentationChoreographyController.KillPawn(defender, pawn, true, direction);
                OnPawnActionEnd();
                return;
            }

            // Otherwise the action waits for the defender's attack to finish.
            localPawnActionState = PawnActionTriggerChargeState.WaitForDefenderAttackCompletion;
        }

        private void WaitForDefenderAttackCompletion()
        {
            // Ends once the attack-completed callback has fired, or when the defender is null or
            // dead, so a defender killed mid-attack does not leave the action waiting.
            if (defender == null || defender.IsDead || hasDefenderAttackCompleted)
            {
                OnPawnActionEnd();
            }
        }

        #endregion
    }
}
