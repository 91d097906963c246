/*
 * Plays a melee exchange between the acting pawn and its targets as a chain of sequences, one
 * AnimationFightAction each. StartPawnAction reads the parameters, selects the first target and
 * runs one update at once. UpdatePawnAction waits for the configured movement and attack waits to
 * clear, then StartNewSequence picks striker and receiver. StartPairMeleeAttack starts the RLUDS
 * or attack FSM, whose start callback OnStrikeStarted triggers the receiver's defense or hit and
 * the kills. When both fight FSMs stop, OnSequenceEnded moves to the next sequence or ends the
 * action, firing the UI synchronization point.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionMeleeStartFight : PawnActionWithUISynchronizationPoint
	{
		/// <summary>
		/// Bit flags; Default is 0x5, that is WaitMovementEnd and WaitAttackEnd together.
		/// </summary>
		[Flags]
		public enum PawnWaitType
		{
			None = 0x0,
			WaitMovementEnd = 0x1,
			DontWaitMovementToIdle = 0x2,
			WaitAttackEnd = 0x4,
			Default = 0x5
		}

		private PawnMeleeFightSequence pawnMeleeFightSequence;

		private PawnPair pair;

		private PawnWithExtra[] targets;

		/// <summary>
		/// Cached length of targets; SetSequenceIndex compares against it when choosing the target.
		/// </summary>
		private int targetsCount;

		private int fightSequenceCount;

		private PresentationUnitsFightData fightData;

		/// <summary>
		/// One entry per sequence, filled lazily in StartNewSequence when the parameters supply
		/// none.
		/// </summary>
		private AnimationFightAction[] animationFightActions;

		private int sequenceIndex;

		/// <summary>
		/// True when neither side dies; OnSequenceEnded may then cut the chain short, and one still
		/// set after the last sequence is reported as a timeout.
		/// </summary>
		private bool isInfiniteSequence;

		private bool targetDoesNotRetaliate;

		private bool waitForReturnToIdle;

		private bool forbidRotationAnimation;

		private bool allowReceiverChargeAttack;

		private bool waitPawnMovementEnd;

		private bool dontWaitMovementToIdle;

		private bool waitPawnAttackEnd;

		private bool waitTargetAttackEnd;

		private bool isRangedStrike;

		private bool hasStarted;

		private PresentationPawn currentTarget;

		private PresentationPawn[] currentExtraTargets;

		private bool triggerDeath;

		private PresentationPawn striker;

		private PresentationPawn receiver;

		private bool canReceiverRLUDS;

		private bool isCountered;

		private int attackType;

		private int defenseType;

		private bool bothStrike;

		private int nextAttackType;

		private bool canStrikerRLUDS;

		private AbstractAnimationStateMachine strikerFightFSM;

		private AbstractAnimationStateMachine receiverFightFSM;

		/// <summary>
		/// Set while a non-RLUDS hit reaction is pending, so UpdatePawnAction does not end the
		/// sequence before OnReceiverHit runs.
		/// </summary>
		private bool isWaitingForReceiverHit;

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			if (Parameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			PawnActionMeleeStartFightParameters pawnActionMeleeStartFightParameters = Parameters as PawnActionMeleeStartFightParameters;
			if (pawnActionMeleeStartFightParameters == null)
			{
				OnPawnActionEnd();
				return;
			}
			pawnMeleeFightSequence = pawnActionMeleeStartFightParameters.PawnMeleeFightSequence;
			pair = pawnMeleeFightSequence.Pair;
			targets = pawnActionMeleeStartFightParameters.Targets;
			targetsCount = targets.Length;
			// When set, the action ends only after the striker reaches idle or the idle-to-start
			// tag, via OnWaitForReturnToIdleCompleted.
			waitForReturnToIdle = pawnActionMeleeStartFightParameters.WaitForReturnToIdle;
			forbidRotationAnimation = pawnActionMeleeStartFightParameters.ForbidRotationAnimation;
			fightData = pawnMeleeFightSequence.FightData;
			targetDoesNotRetaliate = pawnMeleeFightSequence.DefenderDoesNotRetaliate;
			animationFightActions = pawnActionMeleeStartFightParameters.AnimationFightActions;
			waitPawnMovementEnd = (pawnActionMeleeStartFightParameters.PawnWaitType & PawnWaitType.WaitMovementEnd) != PawnWaitType.None;
			dontWaitMovementToIdle = (pawnActionMeleeStartFightParameters.PawnWaitType & PawnWaitType.DontWaitMovementToIdle) != PawnWaitType.None;
			waitPawnAttackEnd = (pawnActionMeleeStartFightParameters.PawnWaitType & PawnWaitType.WaitAttackEnd) != PawnWaitType.None;
			// The target's running RLUDS or attack blocks the start, unless the defender dies and
			// the attacker survives.
			waitTargetAttackEnd = !pawnMeleeFightSequence.DefenderDies || pawnMeleeFightSequence.AttackerDies;
			isInfiniteSequence = !pawnMeleeFightSequence.AttackerDies && !pawnMeleeFightSequence.DefenderDies;
			fightSequenceCount = pawnActionMeleeStartFightParameters.FightSequenceCount;
			allowReceiverChargeAttack = pawnActionMeleeStartFightParameters.AllowTargetChargeAttack;
			// Sets currentTarget and currentExtraTargets, which the calls below need.
			SetSequenceIndex(0);
			isWaitingForReceiverHit = false;
			// With precomputed actions the acting pawn starts as striker; otherwise an array of
			// default entries is made, and StartNewSequence computes each entry when first needed.
			if (animationFightActions != null)
			{
				striker = pawn;
			}
			else
			{
				animationFightActions = new AnimationFightAction[fightSequenceCount];
			}
			pawn.StopIdleAlt();
			currentTarget.StopIdleAlt();
			pawn.StopRotation(PawnRotationType.LookAtPawn);
			currentTarget.StopRotation(PawnRotationType.LookAtPawn);
			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log($"[PresentationChoreography] PawnActionMeleeStartFight PlaySequence:StartPawnAction for {pawn} at {UnityEngine.Time.realtimeSinceStartup}.");
			}
			// Runs one update at once so the first sequence can start in the same frame when
			// nothing blocks it.
			UpdatePawnAction();
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			PresentationPawn presentationPawn = striker ?? pawn;
			// Starts only the first sequence; later ones are chained from OnSequenceEnded. Blocks
			// while the target is still attacking (when waited on), while the acting pawn still
			// moves, or while it still charges or attacks, each per its wait flag.
			if (!hasStarted && !((waitTargetAttackEnd && (currentTarget.RludsFSM.IsRunning || currentTarget.AttackFSM.IsRunning)) || (waitPawnMovementEnd && presentationPawn.IsMoving(dontWaitMovementToIdle)) || (waitPawnAttackEnd && (presentationPawn.ChargeFSM.IsRunning || presentationPawn.RludsFSM.IsRunning || presentationPawn.AttackFSM.IsRunning))))
			{
				StartNewSequence();
			}
			// A sequence is over when both fight FSMs have stopped and no hit reaction is pending;
			// the FSMs stay null until the first attack starts.
			if (sequenceIndex < fightSequenceCount && strikerFightFSM != null && receiverFightFSM != null && !strikerFightFSM.IsRunning && !receiverFightFSM.IsRunning && !isWaitingForReceiverHit)
			{
				OnSequenceEnded();
			}
			if (pawn == null)
			{
				OnPawnActionEnd();
			}
		}

		protected override void OnTimedOut()
		{
			battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + base.ShortPawnActionName + ") has timed out!");
			}
		}

		private void MakePawnsFaceEachOther()
		{
			// With rotation animation forbidden the turn is instant; otherwise it waits for idle.
			RotationAnimationPolicy rotationAnimationPolicy = (forbidRotationAnimation ? RotationAnimationPolicy.NoAnimation : RotationAnimationPolicy.AlwaysWaitForIdle);
			if (!striker.AvoidPawnFacingStaticRotation)
			{
				striker.SetPositionToLook(receiver.Transform.position, 1f, false, rotationAnimationPolicy);
			}
			// The receiver turns only if the defending battle unit can retaliate, whichever role
			// the receiver plays.
			if (!receiver.AvoidPawnFacingStaticRotation && fightData.DefenderBattleUnit.CanRetaliate)
			{
				receiver.SetPositionToLook(striker.Transform.position, 1f, false, rotationAnimationPolicy);
			}
		}

		private void SetSequenceIndex(int index)
		{
			sequenceIndex = index;
			if (sequenceIndex < fightSequenceCount)
			{
				// Indices past the target list reuse target 0. Example: 3 sequences and 2 targets
				// use targets 0, 1, 0. An index at or past fightSequenceCount leaves the current
				// target unchanged.
				int targetIndex = ((sequenceIndex < targetsCount) ? sequenceIndex : 0);
				ref PawnWithExtra target = ref targets[targetIndex];
				currentTarget = target.Pawn;
				currentExtraTargets = target.ExtraPawns;
			}
		}

		private void StartNewSequence()
		{
			hasStarted = true;
			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log($"[PresentationChoreography] PawnActionMeleeStartFight StartNewSequence for {pawn} at {UnityEngine.Time.realtimeSinceStartup}.");
			}
			// With several targets, the side opposite the acting pawn in the pair is replaced by
			// the current target before animations are computed.
			if (targetsCount > 1)
			{
				if (pair.AttackerPawn == pawn)
				{
					pair.DefenderPawn = currentTarget;
				}
				else
				{
					pair.AttackerPawn = currentTarget;
				}
				currentTarget.StopIdleAlt();
				currentTarget.StopRotation(PawnRotationType.LookAtPawn);
			}
			bool lastSequence = sequenceIndex == fightSequenceCount - 1;
			// The current action is computed with no previous action; the next one is computed
			// from the current one, so attacks can chain.
			if (!animationFightActions[sequenceIndex].IsInitialized())
			{
				animationFightActions[sequenceIndex] = Presentation.PresentationChoreographyController.ComputeFightAnimation(pair.AttackerPawn, pair.DefenderPawn, lastSequence, ref pawnMeleeFightSequence, AnimationFightAction.Unset);
			}
			if (!lastSequence && !animationFightActions[sequenceIndex + 1].IsInitialized())
			{
				animationFightActions[sequenceIndex + 1] = Presentation.PresentationChoreographyController.ComputeFightAnimation(pair.AttackerPawn, pair.DefenderPawn, sequenceIndex + 1 == fightSequenceCount - 1, ref pawnMeleeFightSequence, animationFightActions[sequenceIndex]);
			}
			ref AnimationFightAction currentFightAction = ref animationFightActions[sequenceIndex];
			bool isAttackerStriker = currentFightAction.IsAttackerStriker;
			bool isDefenderStriker = currentFightAction.IsDefenderStriker;
			// Deaths play only on the last sequence, except that with several targets every
			// sequence kills.
			triggerDeath = (pawnMeleeFightSequence.AttackerDies || pawnMeleeFightSequence.DefenderDies) && (lastSequence || targetsCount > 1);
			// When both strike, the acting pawn strikes its current target; otherwise the roles
			// follow which side of the pair strikes.
			if (isAttackerStriker && isDefenderStriker)
			{
				striker = pawn;
				receiver = currentTarget;
			}
			else if (isAttackerStriker)
			{
				striker = pair.AttackerPawn;
				receiver = pair.DefenderPawn;
			}
			else
			{
				striker = pair.DefenderPawn;
				receiver = pair.AttackerPawn;
			}
			striker.CanRLUDS();
			canReceiverRLUDS = receiver.CanRLUDS() && !targetDoesNotRetaliate;
			if (PresentationPawn.RecordPawnAnimationTimeline)
			{
				striker.RecordAnimationEvent(AnimationEventType.SetChoreographyRole, striker.ChoreographyRole);
				receiver.RecordAnimationEvent(AnimationEventType.SetChoreographyRole, receiver.ChoreographyRole);
			}
			// A single sequence leaves a pawn's attack FSM running when its opponent is the one
			// that dies.
			if (fightSequenceCount > 1)
			{
				striker.AttackFSM.Stop();
				receiver.AttackFSM.Stop();
			}
			else
			{
				if (!pawnMeleeFightSequence.AttackerDies)
				{
					pair.DefenderPawn.AttackFSM.Stop();
				}
				if (!pawnMeleeFightSequence.DefenderDies)
				{
					pair.AttackerPawn.AttackFSM.Stop();
				}
			}
			MakePawnsFaceEachOther();
			StartPairMeleeAttack();
		}

		private void StartPairMeleeAttack()
		{
			ref AnimationFightAction currentFightAction = ref animationFightActions[sequenceIndex];
			// The last sequence compares against Unset instead of a following action.
			AnimationFightAction animationFightAction = ((sequenceIndex < fightSequenceCount - 1) ? animationFightActions[sequenceIndex + 1] : AnimationFightAction.Unset);
			isCountered = currentFightAction.IsCountered;
			attackType = currentFightAction.AttackType;
			defenseType = currentFightAction.DefenseType;
			bothStrike = currentFightAction.IsAttackerStriker && currentFightAction.IsDefenderStriker;
			// The follow-up attack type is passed only when the same side strikes again; otherwise
			// -1.
			if (currentFightAction.IsAttackerStriker == animationFightAction.IsAttackerStriker && animationFightAction.IsInitialized())
			{
				nextAttackType = animationFightAction.AttackType;
			}
			else
			{
				nextAttackType = -1;
			}
			canStrikerRLUDS = striker.CanRLUDS();
			canReceiverRLUDS = receiver.CanRLUDS() && !targetDoesNotRetaliate;
			strikerFightFSM = striker.GetFightFSM(canStrikerRLUDS);
			receiverFightFSM = receiver.GetFightFSM(canReceiverRLUDS);
			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log($"[PresentationChoreography] PawnActionMeleeStartFight StartPairMeleeAttack strikerCanRLUDS={canStrikerRLUDS}, strikeIsRangedPawn={striker.IsRangedPawn} for {pawn} at {UnityEngine.Time.realtimeSinceStartup}.", pawn, UnityEngine.Time.realtimeSinceStartup);
			}
			// The RLUDS path starts the receiver's reaction from OnStrikeStarted, and it carries
			// the death flag only when both pawns strike.
			if (canStrikerRLUDS)
			{
				striker.RludsFSM.Start(receiver, true, isCountered, attackType, nextAttackType, triggerDeath && bothStrike, OnStrikeStarted, null);
				return;
			}
			isRangedStrike = striker.IsRangedPawn;
			if (isRangedStrike)
			{
				PawnRangedFightSequence value = new PawnRangedFightSequence(striker, receiver, triggerDeath, false, false, 0f);
				// Each striker keeps at most one ranged sequence in this map; a previous entry is
				// replaced.
				if (Presentation.PresentationChoreographyController.RangedFightSequencesByPawn.ContainsKey(striker))
				{
					Presentation.PresentationChoreographyController.RangedFightSequencesByPawn[striker] = value;
				}
				else
				{
					Presentation.PresentationChoreographyController.RangedFightSequencesByPawn.Add(striker, value);
				}
			}
			striker.AttackFSM.Start(1, triggerDeath, false, false, OnStrikeStarted, null);
		}

		private void OnStrikeStarted(PresentationPawn pawn)
		{
			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log($"[PresentationChoreography] PawnActionMeleeStartFight OnStrikeStarted for {striker} against {receiver}, isRangedStrike={isRangedStrike} triggerDeath={triggerDeath}.");
			}
			// A deadly ranged strike either kills pawns near the receiver, for strikers that can
			// only multi-kill at range, or kills the receiver. No defense or hit is played.
			if (isRangedStrike && triggerDeath)
			{
				if (PresentationChoreographyController.CanPawnOnlyMultiKillRanged(striker))
				{
					Presentation.PresentationChoreographyController.KillExtraPawnsNearby(receiver.Transform.position, striker, fightData, true);
				}
				else
				{
					Presentation.PresentationChoreographyController.KillPawn(receiver, striker, true);
				}
				return;
			}
			if (canReceiverRLUDS)
			{
				if (PresentationChoreographyAction.VerboseLog)
				{
					Diagnostics.Log($"[PresentationChoreography] PawnActionMeleeStartFight OnStrikeStarted for {striker} against {receiver} (with RLUDS), triggerDeath {triggerDeath}/bothStrike {bothStrike}.");
				}
				// When both strike no completion callback is set, because
				// OnDeadlyStrikeStartCompleted handles those deaths.
				PawnActionComplete uponCompletion = ((!bothStrike) ? new PawnActionComplete(OnReceiverDefenseRLUDSCompleted) : null);
				receiver.RludsFSM.Start(striker, bothStrike, isCountered, defenseType, nextAttackType, triggerDeath, null, uponCompletion);
			}
			else
			{
				if (PresentationChoreographyAction.VerboseLog)
				{
					Diagnostics.Log($"[PresentationChoreography] PawnActionMeleeStartFight OnStrikeStarted for {striker} against {receiver} (without RLUDS), triggerDeath {triggerDeath}/bothStrike {bothStrike}.");
				}
				// A hit reaction plays only when the strike is not deadly.
				if (!triggerDeath)
				{
					isWaitingForReceiverHit = true;
					receiver.DoTriggerHit(true, false, true, striker, OnReceiverHit);
				}
				if (allowReceiverChargeAttack && bothStrike)
				{
					receiver.ChargeFSM.Start(receiver.SubPawns);
				}
			}
			// Deaths that are not handled by the receiver's RLUDS completion wait for the
			// striker's first fighter sub-pawn to finish its animation.
			if (triggerDeath && (!canReceiverRLUDS || bothStrike))
			{
				if (PresentationChoreographyAction.VerboseLog)
				{
					Diagnostics.Log($"[PresentationChoreography] PawnActionMeleeStartFight OnStrikeStarted:WaitForAnimationState for {striker} against {receiver}.");
				}
				striker.DoWaitForAnimationCompletion(striker.FighterSubPawns[0], OnDeadlyStrikeStartCompleted);
			}
		}

		private void OnReceiverDefenseRLUDSCompleted(PresentationPawn pawn)
		{
			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log("[PresentationChoreography] PawnActionMeleeStartFight OnReceiverDefenseRLUDSCompleted.");
			}
			if (triggerDeath)
			{
				Presentation.PresentationChoreographyController.KillPawn(receiver, striker, false);
			}
		}

		private void OnDeadlyStrikeStartCompleted(PresentationPawn pawn)
		{
			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log("[PresentationChoreography] PawnActionMeleeStartFight OnDeadlyStrikeStartCompleted.");
			}
			// Kills the receiver and any extra targets of this sequence; when both struck, also
			// kills the striker and ends the action here.
			Presentation.PresentationChoreographyController.KillPawn(receiver, striker, true);
			if (currentExtraTargets != null)
			{
				int i = 0;
				for (int extraTargetCount = currentExtraTargets.Length; i < extraTargetCount; i++)
				{
					PresentationPawn extraTarget = currentExtraTargets[i];
					Presentation.PresentationChoreographyController.KillPawn(extraTarget, striker, true);
				}
			}
			if (bothStrike)
			{
				Presentation.PresentationChoreographyController.KillPawn(striker, receiver, true);
				OnPawnActionEnd();
			}
		}

		private void OnReceiverHit(PresentationPawn pawn)
		{
			isWaitingForReceiverHit = false;
			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log("[PresentationChoreography] OnReceiverHit.");
			}
		}

		private void OnSequenceEnded()
		{
			if (PresentationChoreographyAction.VerboseLog)
			{
				Diagnostics.Log($"[PresentationChoreography] PawnActionMeleeStartFight OnSequenceEnded: {sequenceIndex} / {fightSequenceCount}.");
			}
			SetSequenceIndex(sequenceIndex + 1);
			// A chain where nobody dies stops early once nothing is left to kill on either side,
			// the minimum count in FightSequenceCountRange.x is reached and no complete pair is
			// still fighting. Example: with 6 sequences and a minimum of 2, the end of the second
			// sequence sets the index to 6.
			if (isInfiniteSequence && fightData.AttackersToKillRemaining == 0 && fightData.DefendersToKillRemaining == 0 && sequenceIndex >= Presentation.PresentationChoreographyController.FightSequenceCountRange.x && !fightData.IsAnyFightInProgressWithCompletePair(true))
			{
				SetSequenceIndex(fightSequenceCount);
				isInfiniteSequence = false;
			}
			if (sequenceIndex < fightSequenceCount)
			{
				StartNewSequence();
			}
			else
			{
				// A dead striker cannot return to idle, so the action does not wait for it.
				if (!striker.IsDead)
				{
					striker.SetAnimationBool(AnimationVariableNames.AttackRLUDS, value: false, striker.FighterSubPawns, striker.FighterSubPawnsCount);
					if (waitForReturnToIdle)
					{
						// Both tags report to the same callback, which ends the action only on the
						// first call because it clears waitForReturnToIdle.
						striker.DoWaitForAnimationState(striker.IdleTag, striker.FighterSubPawns, striker.FighterSubPawnsCount, OnWaitForReturnToIdleCompleted);
						striker.DoWaitForAnimationState(AnimationVariableNames.TagIdleToStart, striker.FighterSubPawns, striker.FighterSubPawnsCount, OnWaitForReturnToIdleCompleted);
					}
				}
				else
				{
					waitForReturnToIdle = false;
				}
				if (!receiver.IsDead)
				{
					receiver.SetAnimationBool(AnimationVariableNames.AttackRLUDS, value: false, receiver.FighterSubPawns, receiver.FighterSubPawnsCount);
				}
				UISynchronizationPointReached?.Invoke(this);
				if (isInfiniteSequence)
				{
					Diagnostics.LogError("Fight sequence timed out between {0} & {1}", striker, receiver);
					battle.OnTimeOut();
				}
				// The status check stops a second end when OnDeadlyStrikeStartCompleted already
				// ended the action.
				if (!waitForReturnToIdle && actionStatus != ActionStatus.Ended)
				{
					OnPawnActionEnd();
				}
			}
		}

		private void OnWaitForReturnToIdleCompleted(PresentationPawn pawn)
		{
			if (waitForReturnToIdle)
			{
				waitForReturnToIdle = false;
				OnPawnActionEnd();
			}
		}
	}
}
