/*
 * Carries the melee fight sequence and the cavalry flag into PawnActionMeleePostFight, which reads
 * both when its parameters are set.
 */
using Cyrotor.Mercury;
using Cyrotor.Mercury.Presentation;

namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionMeleePostFightParameters : PresentationChoreographyActionParameters
	{
		public PawnMeleeFightSequence PawnMeleeFightSequence;

		public bool IsCavalryChoreography;

		public PawnActionMeleePostFightParameters(ref PawnMeleeFightSequence pawnMeleeFightSequence, bool isCavalryChoreography)
		{
			PawnMeleeFightSequence = pawnMeleeFightSequence;
			IsCavalryChoreography = isCavalryChoreography;
		}
	}
}
