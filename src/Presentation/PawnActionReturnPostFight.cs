/*
 * Brings a pawn back to its formation dummy after melee. It waits until the pawn is unlocked, its
 * unit is neither setting up nor looping a path move, and it is no longer fighting. The readiness
 * flag makes OnPawnReadyToReturnPostFight run only once, either from Start or from a later Update.
 * An attacker picks a unit to face and builds a return path: a plain one for cavalry, one with
 * extra waypoints for infantry. It sets the animation meta state, then moves. A defender either
 * walks straight to its dummy or hands the return to the choreography controller. Completion
 * rotates the pawn toward its dummy and ends the action.
 */
using Cyrotor;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Terrain;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionReturnPostFight : PawnAction
	{
		/// <summary>
		/// Fight data of the attacker battle unit, shared by the pawn actions in the fight; it
		/// holds pawn lists, the fallback face unit and the return-started flag.
		/// </summary>
		private PresentationUnitsFightData fightData;

		/// <summary>
		/// Reused between calls: cleared rather than reallocated.
		/// </summary>
		private List<Vector3> attackPath;

		private WorldPosition defenderUnitPosition;

		private PresentationUnit unitToFace;

		private UnitMovementType movementType;

		/// <summary>
		/// Stays 0 for Attack movement; for Move it is computed from the finished path.
		/// </summary>
		private float speedPercentage;

		private float faceOffDistance;

		private PawnActionReturnPostFightParameters parametersReturnPostFight;

		/// <summary>
		/// Set once the pawn is ready so the return logic never runs twice.
		/// </summary>
		private bool isReadyToReturnPostFight;

		/// <summary>
		/// Lets Update finish the infantry return when the movement state machine reaches its last
		/// step, without waiting for the movement callback.
		/// </summary>
		private bool endOnWaitIdleAfterMovement;

		public override void StartPawnAction()
		{
			base.StartPawnAction();
			this.fightData = this.AttackerBattleUnit.FightData;
			if (this.Parameters == null)
			{
				this.OnPawnActionEnd();
				return;
			}
			if (this.pawn.IsDead)
			{
				Diagnostics.LogWarning("PawnActionReturnPostFight with a dead pawn");
				this.OnPawnActionEnd();
				return;
			}
			this.parametersReturnPostFight = (this.Parameters as PawnActionReturnPostFightParameters);
			if (this.parametersReturnPostFight == null)
			{
				this.OnPawnActionEnd();
				return;
			}
			// If the pawn is not ready yet, Update keeps polling each frame.
			this.isReadyToReturnPostFight = this.IsPawnReadyToReturnPostFight();
			if (this.isReadyToReturnPostFight)
			{
				this.OnPawnReadyToReturnPostFight();
			}
		}

		public override void UpdatePawnAction()
		{
			base.UpdatePawnAction();
			if (!this.isReadyToReturnPostFight && this.IsPawnReadyToReturnPostFight())
			{
				this.isReadyToReturnPostFight = true;
				this.OnPawnReadyToReturnPostFight();
			}
			if (this.pawn == null || this.pawn.IsDead)
			{
				this.OnPawnActionEnd();
			}
			// The flag is cleared first so completion fires only once from here.
			if (this.endOnWaitIdleAfterMovement && this.pawn.MovementFSM.IsOnLastStep())
			{
				this.endOnWaitIdleAfterMovement = false;
				this.OnActionCompleted(this.pawn);
			}
		}

		protected override void OnTimedOut()
		{
			this.battle.OnTimeOut();
			if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
			{
				Diagnostics.LogError("PawnAction(" + this.ShortPawnActionName + ") has timed out!");
			}
		}

		private bool IsPawnReadyToReturnPostFight()
		{
			// Ready means no movement lock, no unit path move in Setup or MoveLoop, and no ongoing
			// fight.
			return this.pawn.MovementLock == PresentationPawn.MovementLockType.None && this.pawn.PresentationUnit.MoveAlongTilesState != PresentationUnit.MoveAlongPathState.Setup && this.pawn.PresentationUnit.MoveAlongTilesState != PresentationUnit.MoveAlongPathState.MoveLoop && !this.pawn.IsFighting;
		}

		private void OnPawnReadyToReturnPostFight()
		{
			this.unitToFace = this.parametersReturnPostFight.UnitToFace;
			// The pawn is taken out of its side's available list on the shared fight data.
			List<PresentationPawn> availablePawns = (this.ActionScope != ActionScope.Attacker) ? this.fightData.DefenderAvailablePawns : this.fightData.AttackerAvailablePawns;
			availablePawns.Remove(this.pawn);
			// Rotation and the attack state machine are stopped before any return movement starts.
			this.pawn.StopRotation(PawnRotationType.None);
			this.pawn.AttackFSM.Stop();
			if (this.ActionScope == ActionScope.Attacker)
			{
				this.defenderUnitPosition = this.parametersReturnPostFight.DefenderUnitPosition;
				// If the given unit to face is missing or not loaded, the shared post-attack face
				// unit is used. The first attacker that needs it prepares it, and later attackers
				// reuse it.
				if (this.unitToFace == null || !this.unitToFace.IsLoaded)
				{
					if (this.fightData.UnitToFaceByAttackerPostAttack == null)
					{
						this.fightData.UnitToFaceByAttackerPostAttack = this.pawn.PresentationUnit.PrepareUnitToFacePostAttack();
					}
					this.unitToFace = this.fightData.UnitToFaceByAttackerPostAttack;
				}
				if (this.pawn.IsCavalry)
				{
					this.StartReturnCavalryAttackerPostFight();
				}
				else
				{
					this.StartReturnAttackerPostFight();
				}
				// Only the first attacker to get here sweeps the other attackers. Later ones
				// return right after starting their own move.
				if (this.fightData.HasAttackerReturnStarted)
				{
					return;
				}
				this.fightData.HasAttackerReturnStarted = true;
				int count = this.fightData.AttackerAvailablePawns.Count;
				// This pawn was already removed from the list above, so the sweep never queues it
				// again. The count is read once before the loop.
				for (int i = 0; i < count; i++)
				{
					PresentationPawn presentationPawn = this.fightData.AttackerAvailablePawns[i];
					// The sweep skips dead pawns and pawns within 0.1 of their dummy.
					if (!presentationPawn.IsDead && !presentationPawn.IsOnDummy(0.1f))
					{
						// A pawn gets its own return action unless it is already moving toward its
						// dummy's exact position. The new action shares the same face unit and
						// defender position.
						if (!presentationPawn.IsMoving(false, false) || presentationPawn.GetCurrentDestinationPoint(true) != presentationPawn.Dummy.Transform.position)
						{
							this.Parent.CreatePawnAction<PawnActionReturnPostFight>(presentationPawn, ActionScope.Attacker, false, this.GroupAction).SetPawnActionParameters(new PawnActionReturnPostFightParameters
							{
								UnitToFace = this.unitToFace,
								DefenderUnitPosition = this.defenderUnitPosition
							});
						}
					}
				}
			}
			else if (this.ActionScope == ActionScope.Defender)
			{
				// A defender facing cavalry that is off its dummy and may rotate to face units
				// stops any movement and walks straight to its dummy with Attack movement.
				if (this.unitToFace != null && this.unitToFace.IsCavalryUnit() && !this.pawn.IsOnDummy(0.1f) && !this.pawn.AvoidUnitFacingStaticRotation)
				{
					if (this.pawn.IsMoving(false, false))
					{
						this.pawn.StopMovement();
					}
					PresentationPawn.MoveTowardDummy moveTowardDummy = new PresentationPawn.MoveTowardDummy(true, 2147483647, null, UnitMovementType.Attack, false, true, 5f);
					this.pawn.DoMoveTowardDummy(ref moveTowardDummy, new PawnActionComplete(this.OnActionCompleted));
				}
				else
				{
					// All other defenders are returned by the controller, which is told whether
					// the defender unit can retaliate.
					PresentationChoreographyController.ReturnDefenderPostFight(this.pawn, this.unitToFace, this.fightData.DefenderBattleUnit.CanRetaliate, new PawnActionComplete(this.OnActionCompleted));
				}
			}
		}

		private void StartReturnAttackerPostFight()
		{
			Transform dummyTransform = this.pawn.Dummy.Transform;
			Vector3 startPosition = this.pawn.Transform.position;
			Vector3 dummyPosition = dummyTransform.position;
			// A pawn already within its minimum movement distance completes without moving.
			if (Vector3.Distance(startPosition, dummyPosition) <= this.pawn.GetMinimumDistanceForMovement(false))
			{
				this.OnActionCompleted(this.pawn);
				return;
			}
			if (this.attackPath == null)
			{
				this.attackPath = new List<Vector3>();
			}
			else
			{
				this.attackPath.Clear();
			}
			// The path always starts at the pawn's current position.
			this.attackPath.Add(this.pawn.Transform.position);
			// withinStrafeDistance marks a short return. facesDefender means the face unit is the
			// defender's unit and the pawn may rotate to face it. A direct path is used when
			// facing the defender or when there is no face unit.
			bool withinStrafeDistance = Vector3.Distance(startPosition, dummyPosition) <= PresentationChoreographyController.ReturnTrajectorySimpleStrafeDistance;
			bool facesDefender = this.unitToFace == this.fightData.DefenderBattleUnit.PresentationUnit && !this.pawn.AvoidUnitFacingStaticRotation;
			bool useDirectPath = facesDefender || this.unitToFace == null;
			bool useFaceOff = PresentationChoreographyController.ReturnTrajectoryFaceOffDistance > 0f && !withinStrafeDistance && facesDefender && this.fightData.FillerAttackers.Contains(this.pawn);
			this.movementType = UnitMovementType.Move;
			this.faceOffDistance = 0f;
			// A short return toward some other unit switches to Attack movement at speed 0; every
			// other case uses Move.
			if ((withinStrafeDistance || useFaceOff) && !useDirectPath)
			{
				this.movementType = UnitMovementType.Attack;
				this.speedPercentage = 0f;
				if (useFaceOff)
				{
					this.faceOffDistance = PresentationChoreographyController.ReturnTrajectoryFaceOffDistance;
					this.faceOffDistance *= 1f + this.pawn.Random.NextSign() * this.pawn.Random.NextFloat(0f, (1f - this.pawn.PresentationUnit.PresentationUnitDefinition.CoordinationMasterValue) / 2f);
					startPosition += (dummyPosition - startPosition).normalized * this.faceOffDistance;
				}
			}
			if (!useDirectPath)
			{
				if (useFaceOff)
				{
					this.attackPath.Add(startPosition);
				}
				Vector3 strafePoint = Vector3.zero;
				Vector3 strafeEndPoint = Vector3.zero;
				Vector3 localStart = dummyTransform.InverseTransformPoint(startPosition);
				Vector3 sideOffset = dummyTransform.right * PresentationChoreographyController.ReturnTrajectorySideDistance * Mathf.Sign(localStart.x);
				if (!withinStrafeDistance && facesDefender && localStart.z > 0f && Mathf.Abs(localStart.x) < PresentationChoreographyController.ReturnTrajectoryMinimumX)
				{
					strafePoint = (dummyPosition + startPosition) / 2f + sideOffset;
					strafeEndPoint = dummyPosition + sideOffset;
				}
				if (strafePoint != Vector3.zero)
				{
					this.attackPath.Add(strafePoint);
					this.attackPath.Add(strafeEndPoint);
				}
				// When the return is not short and the unit should face the enemy after moving,
				// the path gets a point FaceOffPushBackDistance behind the dummy along its forward
				// axis, just before the dummy itself.
				if (!withinStrafeDistance && this.pawn.PresentationUnit.ShouldFaceEnemyAfterMovement())
				{
					Vector3 pushBackPoint = dummyPosition - this.pawn.Dummy.Transform.forward * PresentationChoreographyController.FaceOffPushBackDistance;
					if (strafePoint != Vector3.zero)
					{
						this.attackPath.Add(pushBackPoint + sideOffset);
					}
					this.attackPath.Add(pushBackPoint);
				}
			}
			// The dummy is always the last point.
			this.attackPath.Add(dummyPosition);
			Vector3 currentPawnPosition = this.pawn.Transform.position;
			// The points are adjusted against the pawn's current position and smoothed before the
			// speed is derived from them.
			Presentation.PresentationWorldController.UnifyPositionsCyclicity(currentPawnPosition, this.attackPath);
			PresentationChoreographyController.SmoothCurve(this.attackPath, 0f - 1f);
			if (this.movementType == UnitMovementType.Move)
			{
				this.speedPercentage = PresentationChoreographyController.ComputeSpeedPercentageFromPath(this.attackPath, 0f);
			}
			// The movement starts only in the callback, after the animation meta state has been
			// set.
			this.pawn.DoSetAnimMetaStateForMovement(this.speedPercentage, this.movementType, false, new PawnActionComplete(this.OnAttackerSetAnimMetaStateForMovementCompleted));
		}

		private void OnAttackerSetAnimMetaStateForMovementCompleted(PresentationPawn pawn)
		{
			bool taperedEnds;
			bool canceledByFireAtWill;
			// An Attack return uses untapered ends and can be cancelled by fire-at-will. A Move
			// return uses tapered ends and cannot be cancelled that way.
			if (this.movementType == UnitMovementType.Attack)
			{
				taperedEnds = false;
				canceledByFireAtWill = true;
			}
			else
			{
				taperedEnds = true;
				canceledByFireAtWill = false;
			}
			PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(this.attackPath, this.movementType, this.speedPercentage, false, false, taperedEnds, canceledByFireAtWill, null, 2147483647)
			{
				IsFaceOff = (this.faceOffDistance > 0f)
			};
			pawn.IsCharging = false;
			pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(this.OnActionCompleted));
			// Set after the movement starts so Update can finish at the last movement step.
			// OnActionCompleted ignores the later callback once the action has ended.
			this.endOnWaitIdleAfterMovement = true;
		}

		private void StartReturnCavalryAttackerPostFight()
		{
			Vector3 pawnPosition = this.pawn.Transform.position;
			Vector3 dummyPosition = this.pawn.Dummy.Transform.position;
			this.movementType = UnitMovementType.Move;
			this.speedPercentage = 0f;
			if (this.attackPath == null)
			{
				this.attackPath = new List<Vector3>();
			}
			else
			{
				this.attackPath.Clear();
			}
			// A distance over half the terrain scale gets a smoothed two-point Move path with
			// speed derived from it. A distance over 0.75 but no more than that gets a straight
			// Attack path at speed 0. Anything at or below 0.75 leaves the path empty.
			float distanceToDummy = Vector3.Distance(pawnPosition, dummyPosition);
			if (distanceToDummy > TerrainHexagonMath.TerrainUniformScale * 0.5f)
			{
				this.attackPath.Add(pawnPosition);
				this.attackPath.Add(dummyPosition);
				Vector3 currentPawnPosition = this.pawn.Transform.position;
				Presentation.PresentationWorldController.UnifyPositionsCyclicity(currentPawnPosition, this.attackPath);
				PresentationChoreographyController.SmoothCurve(this.attackPath, 0f - 1f);
				this.speedPercentage = PresentationChoreographyController.ComputeSpeedPercentageFromPath(this.attackPath, 0f);
			}
			else if (distanceToDummy > 0.75f)
			{
				this.movementType = UnitMovementType.Attack;
				this.attackPath.Add(pawnPosition);
				this.attackPath.Add(dummyPosition);
			}
			if (this.attackPath.Count > 0)
			{
				this.pawn.IsCharging = false;
				this.pawn.DoSetAnimMetaStateForMovement(this.speedPercentage, this.movementType, false, new PawnActionComplete(this.OnCavalryAttackerSetAnimMetaStateForMovementCompleted));
			}
			else
			{
				// With an empty path the pawn skips movement and goes straight to facing.
				this.OnCavalryAttackerMovementCompleted(this.pawn);
			}
		}

		private void OnCavalryAttackerSetAnimMetaStateForMovementCompleted(PresentationPawn pawn)
		{
			// Unlike the infantry and melee moves, which pass int.MaxValue here, the cavalry move
			// passes the unit's FormationAngle.
			PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(this.attackPath, this.movementType, this.speedPercentage, true, false, true, false, null, pawn.PresentationUnit.FormationAngle);
			pawn.DoMoveAlongPoints(ref moveAlongPoints, new PawnActionComplete(this.OnCavalryAttackerMovementCompleted));
		}

		private void OnCavalryAttackerMovementCompleted(PresentationPawn pawn)
		{
			// The pawn turns toward the neighbouring tile of the unit to face before completing;
			// without a face unit it completes at once.
			if (this.unitToFace != null)
			{
				pawn.DoRotateToNeighbourTile(this.unitToFace.WorldPosition, false, new PawnActionComplete(this.OnActionCompleted));
			}
			else
			{
				this.OnActionCompleted(pawn);
			}
		}

		private void OnActionCompleted(PresentationPawn pawn)
		{
			// Both the last-step check in Update and the movement callbacks can arrive here, so an
			// ended action returns early.
			if (this.actionStatus == ActionStatus.Ended)
			{
				return;
			}
			// The rotation toward the dummy has no callback, so the action ends without waiting
			// for it to finish.
			pawn.DoRotateToDummy(false, 10f, RotationAnimationPolicy.AlwaysWaitForIdle, null);
			this.OnPawnActionEnd();
		}
	}
}
