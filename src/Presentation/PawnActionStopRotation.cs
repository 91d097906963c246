/*
 * Pawn action that stops the pawn's rotation only while it is looking at another pawn, setting the
 * rotation type to None, and ends in the same call either way.
 */
namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionStopRotation : PawnAction
    {
        public override void StartPawnAction()
        {
            base.StartPawnAction();
            // Any other rotation type is left running.
            if (pawn.RotationFSM.RotationType == PawnRotationType.LookAtPawn)
            {
                pawn.StopRotation(PawnRotationType.None);
            }
            OnPawnActionEnd();
        }

        protected override void OnTimedOut()
        {
            battle.OnTimeOut();
            if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
            }
        }
    }
}
