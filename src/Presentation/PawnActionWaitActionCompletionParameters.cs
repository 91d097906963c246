/*
 * Holds the pawn action that PawnActionWaitActionCompletion waits on.
 */
namespace Cyrotor.Mercury.Presentation
{
	public class PawnActionWaitActionCompletionParameters : PresentationChoreographyActionParameters
	{
		public PawnAction PawnAction;
		
		public PawnActionWaitActionCompletionParameters(PawnAction pawnAction)
		{
			this.PawnAction = pawnAction;
		}
	}
}
