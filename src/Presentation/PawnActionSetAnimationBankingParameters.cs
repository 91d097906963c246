/*
 * Input for PawnActionSetAnimationBanking: whether the pawn's movement banking should be enabled.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionSetAnimationBankingParameters : PresentationChoreographyActionParameters
	{
		public bool EnableBanking;

		public PawnActionSetAnimationBankingParameters(bool enableBanking)
		{
			this.EnableBanking = enableBanking;
		}
	}
}
