/*
 * Holds the fight sequence whose attacker path and pair PawnActionMoveAttack reads. It also holds
 * two charge flags: whether the attacker was already charging, and whether a new charge should
 * begin.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionMoveAttackParameters : PresentationChoreographyActionParameters
	{
		public bool AttackerWasChargingBefore;

		public bool StartNewAttackerCharge;

		public PawnMeleeFightSequence PawnMeleeFightSequence;

		public PawnActionMoveAttackParameters(ref PawnMeleeFightSequence pawnMeleeFightSequence, bool attackerWasChargingBefore, bool startNewAttackerCharge)
		{
			this.PawnMeleeFightSequence = pawnMeleeFightSequence;
			this.AttackerWasChargingBefore = attackerWasChargingBefore;
			this.StartNewAttackerCharge = startNewAttackerCharge;
		}
	}
}
