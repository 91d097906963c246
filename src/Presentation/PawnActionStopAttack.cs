/*
 * Pawn action that stops the pawn's attack state machine and ends in the same call; it reads no
 * parameters.
 */
namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionStopAttack : PawnAction
    {
        public override void StartPawnAction()
        {
            base.StartPawnAction();
            pawn.AttackFSM.Stop();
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
                Cyrotor.Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
            }
        }
    }
}
