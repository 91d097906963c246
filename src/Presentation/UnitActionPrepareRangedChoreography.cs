/*
 * Prepares both units for a ranged attack: the attacker turns to its target and enters its
 * prepared attack state while the defender turns and raises its protection. CreateUnitAction picks
 * teleport or walk-to-formation for each side, queues non-blocking face-enemy or look-at actions
 * through the choreography controller, and hooks their completion to per-side callbacks. Those
 * callbacks start per-pawn animations and count outstanding pawns down to zero through completion
 * handlers, setting one flag per side. UpdateUnitAction polls both flags and ends the action once
 * both are set; a side with nothing to wait for is marked complete up front.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using UnityEngine;
using UnityEngine.Profiling;
using Cyrotor.Mercury.Data;
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Presentation
{
	public class UnitActionPrepareRangedChoreography : UnitAction
	{
		/// <summary>
		/// Teleport makes a side snap into place instead of moving to its formation dummies, and
		/// also makes its pawns jump to their end pose instead of animating.
		/// </summary>
		private FormationMoveBehaviour attackerFormationMoveBehaviour;
		private FormationMoveBehaviour defenderFormationMoveBehaviour;

		/// <summary>
		/// Up for curved shot trajectories and Front otherwise, judged from the attacker's first
		/// pawn only.
		/// </summary>
		private ProtectAnimationType protectType;
		/// <summary>
		/// Pawns whose prepare or protect animation has not yet reported completion; reaching zero
		/// sets the matching flag below.
		/// </summary>
		private int attackerCountToCompletion;
		private int defenderCountToCompletion;
		/// <summary>
		/// Both must be true before UpdateUnitAction ends the action.
		/// </summary>
		private bool isAttackerPreparedCompleted;
		private bool isDefenderProtectionCompleted;

		public override void CreateUnitAction(ref FightSequence fightSequence, ActionScope actionScope, bool blockingAction = true)
		{
            
            base.CreateUnitAction(ref fightSequence, actionScope, blockingAction);
			// Pawns[0] requires a non-empty attacker unit; that pawn stands for the whole unit in
			// the choices below.
			PresentationPawn attackerFirstPawn = fightSequence.AttackerBattleUnit.PresentationUnit.Pawns[0];

            if(attackerFirstPawn.MainSubPawn.IsShotTrajectoryCurved)
            {
                this.protectType = ProtectAnimationType.Up;
            }
            else
            {
                this.protectType = ProtectAnimationType.Front;
            }

            FaceEnemyBehaviourFlag flags = FaceEnemyBehaviourFlag.Rotate | FaceEnemyBehaviourFlag.DontUpdateMetaState | FaceEnemyBehaviourFlag.UseRealWorldAngle;
			bool isWithServants = attackerFirstPawn.Definition.SubPawnComposition == PresentationPawnDefinition.SubPawnCompositionType.WithFighters;
			if (this.DoesAttackerNeedTeleport(isWithServants))
			{
				this.attackerFormationMoveBehaviour = FormationMoveBehaviour.Teleport;
			}
			else
			{
				this.attackerFormationMoveBehaviour = FormationMoveBehaviour.MoveToDummyFormation;
			}

			// The defender's choice depends on the attacker's, so the attacker is resolved first.
			if (this.DoesDefenderNeedTeleport(this.attackerFormationMoveBehaviour))
			{
				this.defenderFormationMoveBehaviour = FormationMoveBehaviour.Teleport;
			}
			else
			{
				this.defenderFormationMoveBehaviour = FormationMoveBehaviour.MoveToDummyFormation;
			}

			// Without a defender unit, for example when attacking a district, the attacker aims at
			// the target district position.
			WorldPosition enemyPosition = (fightSequence.DefenderBattleUnit != null) ? fightSequence.DefenderBattleUnit.WorldPosition : fightSequence.TargetDistrictPosition;
			// Units with servants always get the full face-enemy action; otherwise a pawn that
			// avoids static rotation only gets a look-at toward the enemy.
			if (!attackerFirstPawn.AvoidUnitFacingStaticRotation | isWithServants)
			{
				// Walking into formation uses the controller's reformation speed multiplier;
				// teleporting uses 1.
				float speedMultiplier = ((this.attackerFormationMoveBehaviour == FormationMoveBehaviour.MoveToDummyFormation) ? PresentationChoreographyController.ReformationSpeedMultiplier : 1f);
				UnitActionFaceEnemy unitActionFaceEnemyAttacker = PresentationChoreographyController.CreateAction<UnitActionFaceEnemy>(ref fightSequence, ActionScope.Attacker, false);
				UnitActionFaceEnemyParameters attackerFaceEnemyParameters = new UnitActionFaceEnemyParameters(this.attackerFormationMoveBehaviour, flags, speedMultiplier, 30f)
				{
					EnemyPosition = enemyPosition
				};
				unitActionFaceEnemyAttacker.SetUnitActionParameters(attackerFaceEnemyParameters);
				unitActionFaceEnemyAttacker.UponCompletion = new Action(OnAttackerFaceEnemyCompleted);
			}
			else
			{
				Vector3 position = enemyPosition.ToVector3();
				UnitActionLookAt unitActionLookAt = PresentationChoreographyController.CreateAction<UnitActionLookAt>(ref fightSequence, ActionScope.Attacker, false);
				unitActionLookAt.SetUnitActionParameters(new UnitActionLookAtParameters(position, false, true, false, 10f));
				unitActionLookAt.UponCompletion = new Action(OnAttackerFaceEnemyCompleted);
			}
			if (this.DefenderBattleUnit != null)
			{
                // Only defenders with a pawn carrying one of these two capabilities take part in
                // protection; others are marked complete at once.
                if (this.DefenderBattleUnit.PresentationUnit.DoesAnyPawnHaveAnimationCapability((PawnAnimationCapability)8192) || this.DefenderBattleUnit.PresentationUnit.DoesAnyPawnHaveAnimationCapability((PawnAnimationCapability)2048))
				{
					// A defender that avoids static rotation skips turning and starts protecting
					// right away, during creation rather than after a face-enemy action.
					if (this.DefenderBattleUnit.PresentationUnit.IsAvoidUnitFacingStaticRotation())
					{
						this.OnDefenderFaceEnemyCompleted();
					}
					else
					{
						float speedMultiplier = ((this.defenderFormationMoveBehaviour == FormationMoveBehaviour.MoveToDummyFormation) ? PresentationChoreographyController.ReformationSpeedMultiplier : 1f);
						UnitActionFaceEnemy unitActionFaceEnemyDefender = PresentationChoreographyController.CreateAction<UnitActionFaceEnemy>(ref fightSequence, ActionScope.Defender, false);
						UnitActionFaceEnemyParameters defenderFaceEnemyParameters = new UnitActionFaceEnemyParameters(this.defenderFormationMoveBehaviour, flags, speedMultiplier, 5f);
						unitActionFaceEnemyDefender.SetUnitActionParameters(defenderFaceEnemyParameters);
                        unitActionFaceEnemyDefender.UponCompletion = new Action(this.OnDefenderFaceEnemyCompleted);
					}
				}
				else
				{
					this.isDefenderProtectionCompleted = true;
				}
			}
			else
			{
                this.isDefenderProtectionCompleted = true;
			}
		}

		public override void StartUnitAction()
		{
			base.StartUnitAction();
			if (this.actionScope == ActionScope.Attacker || this.actionScope == ActionScope.Both)
			{
				for (int i = 0, c = this.AttackerBattleUnit.PresentationUnit.Pawns.Count; i < c; i++)
				{
					PresentationPawn presentationPawn = this.AttackerBattleUnit.PresentationUnit.Pawns[i];
					presentationPawn.StopIdleAlt();
                    // A non-ranged attacker pawn is only logged as an error when there is a
                    // defender; the action carries on either way.
                    if (!presentationPawn.IsRangedPawn && this.DefenderBattleUnit != null)
					{
						Diagnostics.LogError(string.Format("{0} is not capable of ranged attacks", presentationPawn), new object[0]);
					}
				}
			}
			if (this.actionScope == ActionScope.Defender || this.actionScope == ActionScope.Both)
			{
				for (int i = 0, c = this.DefenderBattleUnit.PresentationUnit.Pawns.Count; i < c; i++)
				{
					this.DefenderBattleUnit.PresentationUnit.Pawns[i].StopIdleAlt();
				}
			}
		}

		public override void UpdateUnitAction()
		{
			base.UpdateUnitAction();

			if (this.isAttackerPreparedCompleted && this.isDefenderProtectionCompleted)
			{
				OnUnitActionEnd();
			}
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("UnitAction(" + base.ShortActionName + ") has timed out!");
			}
		}

		/// <summary>
		/// Checks run in order: servants always teleport, then the global TeleportFormation switch,
		/// then facing that is already correct, then the order of reported battle actions.
		/// </summary>
		private bool DoesAttackerNeedTeleport(bool isWithServants)
		{
			if (isWithServants)
			{
				return true;
			}
			if (!PresentationChoreographyController.TeleportFormation)
			{
				return false;
			}
			if (this.DefenderBattleUnit != null)
			{
				int worldAngleBetweenPositions = Presentation.PresentationWorldController.GetWorldAngleBetweenPositions(this.AttackerBattleUnit.WorldPosition, this.DefenderBattleUnit.WorldPosition);
				// A unit already at the formation angle pointing at the defender needs no
				// reformation.
				if (this.AttackerBattleUnit.PresentationUnit.FormationAngle == worldAngleBetweenPositions)
				{
					return false;
				}
				// A single pawn counts as already facing when its yaw is within 1 degree of that
				// angle, for example 89.4 against 90.
				if (this.AttackerBattleUnit.PresentationUnit.Pawns.Count == 1 && Mathf.Abs(this.AttackerBattleUnit.PresentationUnit.Pawns[0].Transform.eulerAngles.y - worldAngleBetweenPositions) < 1f)
				{
					return false;
				}
			}
			// Teleports only when the attacker's move order and starting orientation were both
			// reported no later than the ranged attack: indices 2, 1 and 3 give true, while a move
			// order at 5 gives false.
			SimulationEntityGUID rangedAttackerBattleGuid = this.AttackerBattleUnit.SimulationEntityGuid;
			int moveOrderIndex = this.battle.GetReportedActionIndex(BattleReportActionTypes.MoveOrder, rangedAttackerBattleGuid);
			int startingOrientationIndex = this.battle.GetReportedActionIndex(BattleReportActionTypes.FormationStartingOrientation, rangedAttackerBattleGuid);
			int rangedAttackIndex = this.battle.GetReportedActionIndex(BattleReportActionTypes.RangedAttack);
			return moveOrderIndex <= rangedAttackIndex && startingOrientationIndex <= rangedAttackIndex;
		}

		/// <summary>
		/// Teleports whenever the attacker teleports, checked before the static-rotation test, so
		/// even a defender that avoids static rotation snaps into place then.
		/// </summary>
		private bool DoesDefenderNeedTeleport(FormationMoveBehaviour attackerFormationMoveBehaviour)
		{
			if (attackerFormationMoveBehaviour == FormationMoveBehaviour.Teleport)
			{
				return true;
			}
			if (this.DefenderBattleUnit != null && this.DefenderBattleUnit.PresentationUnit.IsAvoidUnitFacingStaticRotation())
			{
				return false;
			}
			if (!PresentationChoreographyController.TeleportFormation)
			{
				return false;
			}
			if (this.DefenderBattleUnit != null)
			{
				// Defenders that do not use formation behaviour never teleport on their own.
				if (!this.DefenderBattleUnit.PresentationUnit.ShouldUseFormationBehaviour(false))
				{
					return false;
				}
				int worldAngleBetweenPositions = Presentation.PresentationWorldController.GetWorldAngleBetweenPositions(this.DefenderBattleUnit.WorldPosition, this.AttackerBattleUnit.WorldPosition);
				if (this.DefenderBattleUnit.PresentationUnit.FormationAngle == worldAngleBetweenPositions)
				{
					return false;
				}
				if (this.DefenderBattleUnit.PresentationUnit.Pawns.Count == 1 && Mathf.Abs(this.DefenderBattleUnit.PresentationUnit.Pawns[0].Transform.eulerAngles.y - worldAngleBetweenPositions) < 1f)
				{
					return false;
				}
			}
			// Reaching here, including when there is no defender unit, means the defender
			// teleports.
			return true;
		}

		private void OnAttackerFaceEnemyCompleted()
		{
			int count = this.AttackerBattleUnit.PresentationUnit.Pawns.Count;
			// The counter is filled with the full pawn count before any animation starts, so every
			// completion decrements from the full total.
			if (this.attackerFormationMoveBehaviour != FormationMoveBehaviour.Teleport)
			{
				this.attackerCountToCompletion = count;
				for (int i = 0; i < count; i++)
				{
					PresentationPawn presentationPawn = this.AttackerBattleUnit.PresentationUnit.Pawns[i];
					// With ForcePreparedTransition, a pawn with ranged magical attack capability
					// that is not yet Prepared is first switched to Prepared for its fighter
					// sub-pawns, and its attack state machine starts only from
					// OnAttackerPawnMetaStateSet.
					if (PresentationChoreographyController.ForcePreparedTransition && presentationPawn.AnimationMetaState != AnimationMetaState.Prepared && (presentationPawn.AnimationCapabilitiesAll & PawnAnimationCapability.RangedMagicalAttack) != 0)
					{
						presentationPawn.SetAnimationMetaState(AnimationMetaState.Prepared, false, new PawnActionComplete(this.OnAttackerPawnMetaStateSet), presentationPawn.FighterSubPawns);
					}
					else
					{
						// Both branches end in AttackFSM.Start with AttackerPawnPreparedCompleted
						// as completion, so each pawn decrements the counter once.
						presentationPawn.AttackFSM.Start(0, true, false, true, null, new PawnActionComplete(this.AttackerPawnPreparedCompleted), false); 
					}
				}
			}
			else
			{
				// When teleporting, pawns whose fighters can melee attack jump straight to attack
				// idle, and the side counts as prepared without waiting.
				for (int i = 0; i < count; i++)
				{
					PresentationPawn presentationPawn = this.AttackerBattleUnit.PresentationUnit.Pawns[i];
					if ((presentationPawn.AnimationCapabilitiesAllFighters & PawnAnimationCapability.MeleeAttack) != 0)
					{
						presentationPawn.AttackFSM.TeleportToAttackIdle(0f);
					}
				}
				this.isAttackerPreparedCompleted = true;
			}
		}

		private void OnAttackerPawnMetaStateSet(PresentationPawn attackerPawn)
		{
			attackerPawn.AttackFSM.Start(0, true, false, true, null, new PawnActionComplete(this.AttackerPawnPreparedCompleted), false); 
		}

		private void OnDefenderFaceEnemyCompleted()
		{
			// Distance 1 means adjacent positions, which decides whether protection waits for the
			// full protect animation or only for the pre-protect state.
			bool isNeighbor = this.AttackerBattleUnit.WorldPosition.GetDistance(this.DefenderBattleUnit.WorldPosition) == 1;
			int count = this.DefenderBattleUnit.PresentationUnit.Pawns.Count;
			
			this.defenderCountToCompletion = 0;
			
			for (int i = 0; i < count; i++)
			{
				PresentationPawn presentationPawn = this.DefenderBattleUnit.PresentationUnit.Pawns[i];
				// Only pawns with this capability protect, and only those with a shield unless
				// RangedDefenderAlwaysProtect is on.
				if ((presentationPawn.AnimationCapabilitiesAny & (PawnAnimationCapability)2048) != 0)
				{
					if (presentationPawn.MainSubPawn.HasShield || PresentationChoreographyController.RangedDefenderAlwaysProtect)
					{
						// A pawn already Prepared is skipped when its definition ignores
						// ranged-attack protection or forced transitions are off; otherwise it is
						// switched to Protecting first.
						if (presentationPawn.AnimationMetaState == AnimationMetaState.Prepared)
						{
							if (presentationPawn.Definition.IgnoreProtectOnRangedAttack || !PresentationChoreographyController.ForcePreparedTransition)
							{
								continue;
							}
							presentationPawn.SetAnimationMetaState(AnimationMetaState.Protecting, false, null);
						}
						// Only animated protection is counted; teleported pawns jump to the
						// protect pose and are not awaited.
						if (this.defenderFormationMoveBehaviour != FormationMoveBehaviour.Teleport)
						{
							this.defenderCountToCompletion++;
							if (isNeighbor)
							{
                                presentationPawn.SetProtectAnimation(this.protectType, false, new PawnActionComplete(this.DefenderPawnProtectCompleted));
                            }
							else
							{
								// When the units are not adjacent, completion comes from the
								// protect state machine's PreProtectStateReached event instead of
								// an animation callback.
								presentationPawn.ProtectFSM.PreProtectStateReached += new PawnActionComplete(this.DefenderPawnProtectCompleted);
								presentationPawn.SetProtectAnimation(this.protectType, false, null);
							}
						}
						else
						{
							presentationPawn.TeleportToProtectAnimation(this.protectType);
						}
					}
				}
			}
			// No pawn is awaited, for example when none has a shield, so protection is complete at
			// once.
			if (this.defenderCountToCompletion == 0)
			{
				this.isDefenderProtectionCompleted = true;
			}
		}

		private void AttackerPawnPreparedCompleted(PresentationPawn pawn)
		{
			this.attackerCountToCompletion--;
			if (this.attackerCountToCompletion == 0)
			{
				this.isAttackerPreparedCompleted = true;
			}
		}

		private void DefenderPawnProtectCompleted(PresentationPawn pawn)
		{
			this.defenderCountToCompletion--;
			// Detaches the subscription made for non-adjacent units, so this pawn is not counted
			// again.
			pawn.ProtectFSM.PreProtectStateReached -= new PawnActionComplete(this.DefenderPawnProtectCompleted);
			if (this.defenderCountToCompletion == 0)
			{
				this.isDefenderProtectionCompleted = true;
			}
		}
	}
}
