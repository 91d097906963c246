/*
 * Pawn action that stops the pawn's movement and ends in the same call; it reads no parameters.
 */
namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionStopMovement : PawnAction
    {
        public override void StartPawnAction()
        {
            base.StartPawnAction();
            pawn.StopMovement();
            OnPawnActionEnd();
        }

        /// <summary>
        /// The error log is suppressed when EndActionOnFailSafeLifeTime is set.
        /// </summary>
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
