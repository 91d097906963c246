/*
 * Carries the inputs for a melee fight start: the fight sequence, the targets, how many fight
 * sequences to play, and the wait and rotation options. One constructor wraps a single pawn into a
 * one-element target array, and the other keeps the caller's array. ForbidRotationAnimation starts
 * as true. WaitForReturnToIdle and AllowTargetChargeAttack start as false and change only when
 * assigned after construction.
 */
namespace Cyrotor.Mercury.Presentation
{
	internal class PawnActionMeleeStartFightParameters : PresentationChoreographyActionParameters
	{
		public PawnMeleeFightSequence PawnMeleeFightSequence;

		public PawnWithExtra[] Targets;

		public AnimationFightAction[] AnimationFightActions;

		public int FightSequenceCount;

		public bool WaitForReturnToIdle;

		public bool AllowTargetChargeAttack;

		public bool ForbidRotationAnimation = true;

		public PawnActionMeleeStartFight.PawnWaitType PawnWaitType;

		public PawnActionMeleeStartFightParameters(ref PawnMeleeFightSequence pawnMeleeFightSequence, PresentationPawn target, int fightSequenceCount, PawnActionMeleeStartFight.PawnWaitType pawnWaitType = PawnActionMeleeStartFight.PawnWaitType.Default)
		{
			this.PawnMeleeFightSequence = pawnMeleeFightSequence;
			// A single target becomes a one-element array whose extra is null.
			this.Targets = new PawnWithExtra[]
			{
				new PawnWithExtra(target, null)
			};
			this.FightSequenceCount = fightSequenceCount;
			this.PawnWaitType = pawnWaitType;
		}

		public PawnActionMeleeStartFightParameters(ref PawnMeleeFightSequence pawnMeleeFightSequence, PawnWithExtra[] targets, int fightSequenceCount, PawnActionMeleeStartFight.PawnWaitType pawnWaitType = PawnActionMeleeStartFight.PawnWaitType.Default)
		{
			this.PawnMeleeFightSequence = pawnMeleeFightSequence;
			// The array reference is kept, so later changes to the caller's array show through
			// here.
			this.Targets = targets;
			this.FightSequenceCount = fightSequenceCount;
			this.PawnWaitType = pawnWaitType;
		}
	}
}
