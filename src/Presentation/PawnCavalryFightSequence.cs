namespace Cyrotor.Mercury.Presentation
{
	// Describe a whole charging fight from a pawn "attacker" to another pawn "defender"
	//  The attacker is assumed to be the charging one
	//  The defender may or may not move during the fight
	//  The attacker may or may not die at the end
	//  The defender may or may not die at the end
	//  A charging fight may by-pass a melee fight (eg. the attacker dies, the defender runs away outside the limit of the board,...)
	public struct PawnCavalryFightSequence
	{
		/// <summary>
		/// Wraps a melee sequence, so a charge that reaches contact is played as that melee.
		/// </summary>
		public PawnMeleeFightSequence MeleeFightSequence;
		public PresentationPawn PawnDeathToWait;
		public bool DefenderIsInAnotherFight;

        public CurvePawnInfos CurvePawnInfos;

        // Pawn to persist in dead state as long as the fight sequence exists
        public PawnCavalryFightSequence(PawnMeleeFightSequence meleeFightSequence, PresentationPawn pawn = null, bool defenderIsInAnotherFight = false)
		{
			MeleeFightSequence = meleeFightSequence;
			PawnDeathToWait = pawn;
			DefenderIsInAnotherFight = defenderIsInAnotherFight;
            // A struct constructor has to assign every field, so the curve info starts empty and
            // is filled in later.
            CurvePawnInfos = new CurvePawnInfos(); // empty curve info to start with
		}

		public PawnCavalryFightSequence(PawnPair pair, bool attackerDies, bool defenderDies, bool isMoveAndAttack, bool canDefenderStrikeBack, PresentationUnitsFightData fightData, PresentationPawn pawn = null, bool defenderIsInAnotherFight = false)
		{
			// The defender-strike-back flag is passed as the melee's does-not-retaliate argument.
			MeleeFightSequence = new PawnMeleeFightSequence(pair, attackerDies, defenderDies, isMoveAndAttack, canDefenderStrikeBack, fightData);
			PawnDeathToWait = pawn;
			DefenderIsInAnotherFight = defenderIsInAnotherFight;
            CurvePawnInfos = new CurvePawnInfos(); // empty curve info to start with
        }
    }
}
