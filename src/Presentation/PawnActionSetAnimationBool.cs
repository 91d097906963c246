/*
 * Pawn action that writes one boolean animation variable on the pawn's given sub-pawns and then
 * calls OnPawnActionEnd in the same call, so it never waits for an update. A missing pawn, missing
 * parameters or parameters of another type end it without touching the animator.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionSetAnimationBool : PawnAction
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
            if (!(Parameters is PawnActionSetAnimationBoolParameters))
            {
                OnPawnActionEnd();
                return;
            }
            var emitter = (PawnActionSetAnimationBoolParameters)Parameters;
            pawn.SetAnimationBool(emitter.VariableID, emitter.Value, emitter.SubPawns, emitter.SubPawnsCount);
            OnPawnActionEnd();
        }

        /// <summary>
        /// Timeouts are reported to the battle first; the error log is suppressed when
        /// EndActionOnFailSafeLifeTime is set.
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
