/*
 * Mutable pairing of an attacker and a defender pawn for fight presentation, with flags for
 * pre-fight, fake and choreography-locked pairs and a record of which side dies.
 */
namespace Cyrotor.Mercury.Presentation
{
	using System;
	using UnityEngine;

	public class PawnPair
	{
		public PresentationPawn AttackerPawn = null;
		public PresentationPawn DefenderPawn = null;
		public Boolean IsPreFightPair = false;
		public Boolean IsFakePair = false;
		public Boolean IsLockedByChoreography = false;

		/// <summary>
		/// Bit flags: Both is Attacker|Defender (1|2 = 3), while None is its own bit 4, so a pair
		/// known to have no deaths differs from Unset 0.
		/// </summary>
		[Flags]
		public enum PawnPairFatalityFlag
		{
			Unset = 0,
			Attacker = 1,
			Defender = 2,
			None = 4,
			Both = 3,
		}
		public PawnPairFatalityFlag FatalitiesFlag = PawnPairFatalityFlag.Unset;

		public PawnPair(PresentationPawn attackerPawn, PresentationPawn defenderPawn, bool isPreFightPair = false, bool isFakePair = false)
		{
			this.AttackerPawn = attackerPawn;
			this.DefenderPawn = defenderPawn;
			this.IsPreFightPair = isPreFightPair;
			this.IsFakePair = isFakePair;
			this.FatalitiesFlag = PawnPairFatalityFlag.Unset;
		}

		// A pair should be considered invalid if one of its pawns is dead and mostly deactivated (and +/- reset ofr any new manipulation)
		public bool IsValid()
		{
			return AttackerPawn != null && !AttackerPawn.IsDead && DefenderPawn != null && !DefenderPawn.IsDead;
		}

		public bool Matches(PresentationPawn pawn1, PresentationPawn pawn2)
		{
			// Order-independent: (a, b) matches a pair holding those pawns in either role.
			if (AttackerPawn == pawn1 && DefenderPawn == pawn2) { return true; }
			if (DefenderPawn == pawn1 && AttackerPawn == pawn2) { return true; }
			return false;
		}

		public void Clear()
		{
			// IsLockedByChoreography is not reset here.
			AttackerPawn = null;
			DefenderPawn = null;
			IsPreFightPair = false;
			IsFakePair = false;
			FatalitiesFlag = PawnPairFatalityFlag.Unset;
		}

		public override string ToString()
		{
			// Only a pair with both pawns null prints as "null"; a single null pawn prints as
			// empty text inside the format.
			if (AttackerPawn == null && DefenderPawn == null)
			{
				return "null";
			}
			else
			{
				return String.Format("{0} vs {1}. FatalitiesFlag: {2}, IsPreFightPair: {3}, IsFakePair: {4}", AttackerPawn, DefenderPawn, FatalitiesFlag, IsPreFightPair, IsFakePair);
			}
		}
	}
}
