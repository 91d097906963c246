/*
 * Holds the defender watched by PawnActionWaitChargeInRange during the charge.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitChargeInRangeParameters : PresentationChoreographyActionParameters
	{
		public PresentationPawn Defender;
		
		public PawnActionWaitChargeInRangeParameters(PresentationPawn defender)
		{
			this.Defender = defender;
		}
	}
}
