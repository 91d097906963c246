/*
 * Pawn action that writes one integer animation variable on the pawn's given sub-pawns and then
 * calls OnPawnActionEnd in the same call. A missing pawn, missing parameters or parameters of
 * another type end it without touching the animator.
 */
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionSetAnimationInt : PawnAction
    {
        public override void StartPawnAction()
        {
            base.StartPawnAction();
            if (pawn == null)
            {
                OnPawnActionEnd();
                return;
            }
            if (Parameters == null)
            {
                OnPawnActionEnd();
                return;
            }
            // The type test guards the cast below, so a parameters object built for another action
            // ends this one instead of throwing.
            if (!(Parameters is PawnActionSetAnimationIntParameters))
            {
                OnPawnActionEnd();
                return;
            }
            var emitter = (PawnActionSetAnimationIntParameters)Parameters;
            pawn.SetAnimationInt(emitter.VariableID, emitter.Value, emitter.SubPawns, emitter.SubPawnsCount);
            OnPawnActionEnd();
        }

        /// <summary>
        /// Timeouts are reported to the battle first; the error log is suppressed when
        /// EndActionOnFailSafeLifeTime is set.
        /// </summary>
        protected override void OnTimedOut()
        {
            base.battle.OnTimeOut();
            if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
            {
                Cyrotor.Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
            }
        }
    }
}
