/*
 * Holds the inputs that PawnActionWaitPairReady reads: the pawn pair, the path and trajectory,
 * which side dies, and flags for the first action, a pre-fight pair, fast readiness, a charge, the
 * movement-to-idle wait and defender availability. The constructor copies the pawns and the
 * pre-fight flag from the sequence's Pair. It copies path, trajectory, deaths and fast readiness
 * from the sequence itself, and takes the rest from its own arguments.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitPairReadyParameters : PresentationChoreographyActionParameters
	{
		public PresentationPawn Attacker;
		public PresentationPawn Defender;
		public List<Vector3> AttackerPath;
		public ChoreographyAttackTrajectory TrajectoryType;
		public bool IsFirstAction;
		public bool AttackerDies;
		public bool DefenderDies;
		public bool IsPreFightPair;
		public bool FastReadiness;
		public bool TriggerCharge;
		public bool IgnoreMovementToIdleWait;
		/// <summary>
		/// False makes PawnActionWaitPairReady ignore the defender.
		/// </summary>
		public bool IsDefenderAvailable;

		public PawnActionWaitPairReadyParameters(ref PawnMeleeFightSequence pawnMeleeFightSequence, bool isFirstAction,
			bool triggerCharge, bool ignoreMovementToIdleWait, bool isDefenderAvailable)
		{
			Attacker = pawnMeleeFightSequence.Pair.AttackerPawn;
			Defender = pawnMeleeFightSequence.Pair.DefenderPawn;
			AttackerPath = pawnMeleeFightSequence.AttackerPath;
			TrajectoryType = pawnMeleeFightSequence.TrajectoryType;
			AttackerDies = pawnMeleeFightSequence.AttackerDies;
			DefenderDies = pawnMeleeFightSequence.DefenderDies;
			IsPreFightPair = pawnMeleeFightSequence.Pair.IsPreFightPair;
			FastReadiness = pawnMeleeFightSequence.FastReadiness;
			IsFirstAction = isFirstAction;
			TriggerCharge = triggerCharge;
			IgnoreMovementToIdleWait = ignoreMovementToIdleWait;
			IsDefenderAvailable = isDefenderAvailable;
		}
	}
}
