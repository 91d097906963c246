using System.Collections.Generic;
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
	// Describe a whole melee fight from a pawn "attacker" to another pawn "defender"
	//  The attacker is assumed to be the charging one
	//  The defender may or may not move during the fight
	//  The attacker may or may not die at the end
	//  The defender may or may not die at the end
	public struct PawnMeleeFightSequence
	{
		public PawnPair Pair; // for unit fight: the first pair
		public bool AttackerDies; // for unit fight: if attacker unit completely dies at any time (last of its pawns dies)
		public bool DefenderDies; // for unit fight: if defender unit completely dies at any time (last of its pawns dies)
		public bool IsMoveAndAttack;
		public PresentationUnitsFightData FightData;
		public ChoreographyAttackTrajectory TrajectoryType;
		/// <summary>
		/// Null means no path is recorded and no segment can be appended to it.
		/// </summary>
		public List<Vector3> AttackerPath; // only path that the attacker will travel
		public bool DefenderDoesNotRetaliate; // for unit fight: if defender has no pawn left that will retaliate back

        public bool FastReadiness; // fast over attack from one pawn to another (no idle/ready)

		public PawnMeleeFightSequence(PawnPair pair, bool attackerDies, bool defenderDies, bool isMoveAndAttack, bool defenderDoesNotRetaliate, PresentationUnitsFightData fightData)
		{
			Pair = pair;
			AttackerDies = attackerDies;
			DefenderDies = defenderDies;
			IsMoveAndAttack = isMoveAndAttack;
			FightData = fightData;
			// A new sequence always starts with a normal trajectory, no path and no fast
			// readiness; callers set these afterwards.
			TrajectoryType = ChoreographyAttackTrajectory.Straight;
			AttackerPath = null;
			DefenderDoesNotRetaliate = defenderDoesNotRetaliate;
			FastReadiness = false;
		}

		/// <summary>
		/// True only when a path list exists and the attacker allows its path to be changed; the
		/// attacker pawn must not be null.
		/// </summary>
		public bool CanAppendAttackPath()
		{
			PresentationPawn attacker = Pair.AttackerPawn;
			return AttackerPath != null && attacker.CanModifyPath();
		}
	}
}
