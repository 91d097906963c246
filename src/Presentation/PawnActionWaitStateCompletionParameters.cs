/*
 * Parameters for the completion wait: the sub-pawn to watch, the progress to reach (1 by default)
 * and whether only the current loop counts.
 */
namespace Cyrotor.Mercury.Presentation
{
	using Cyrotor;
	using Cyrotor.Mercury.UI;
	using Cyrotor.UI;

	public class PawnActionWaitStateCompletionParameters : PresentationChoreographyActionParameters
	{
		public PresentationSubPawn SubPawn;
		public float TargetProgress = 1.0f;
		public bool CurrentLoopOnly = true;

		public PawnActionWaitStateCompletionParameters(PresentationSubPawn subPawn, float targetProgress = 1.0f, bool currentLoopOnly = true)
		{
			SubPawn = subPawn;
			TargetProgress = targetProgress;
			CurrentLoopOnly = currentLoopOnly;
		}
	}
}
