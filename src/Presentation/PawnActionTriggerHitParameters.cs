/*
 * Options for PawnActionTriggerHit: the hit side, protection, whether to skip a protecting pawn,
 * whether the hit comes from a charge, and the striker that places the hit's origin.
 */
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Presentation
{
	internal class PawnActionTriggerHitParameters : PresentationChoreographyActionParameters
	{
		public bool IsFrontHit;
		public bool NeedsProtection;
		public bool SkipIfProtecting;
		public bool IsFromCharge;
		public PresentationPawn Striker;
		
		public PawnActionTriggerHitParameters(bool isFrontHit, bool needsProtection, PresentationPawn striker, bool skipIfProtecting = false, bool isFromCharge = false)
		{
			IsFrontHit = isFrontHit;
			NeedsProtection = needsProtection;
			Striker = striker;
			SkipIfProtecting = skipIfProtecting;
			IsFromCharge = isFromCharge;
		}
	}
}
