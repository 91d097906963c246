/*
 * Carries the charge target and whether the charging pawn and the target die, read once by
 * PawnActionTriggerCharge.StartPawnAction.
 */
namespace Cyrotor.Mercury.Presentation
{
	internal class PawnActionTriggerChargeParameters : PresentationChoreographyActionParameters
	{
		public PresentationPawn Target;
		public bool ChargeRunnerDies;
		public bool ChargeTargetDies;
		
		public PawnActionTriggerChargeParameters(PresentationPawn target, bool chargeRunnerDies, bool chargeTargetDies)
		{
			Target = target;
			ChargeRunnerDies = chargeRunnerDies;
			ChargeTargetDies = chargeTargetDies;
		}
	}
}
