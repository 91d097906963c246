/*
 * Pawn action that fires one animation trigger on the pawn's given sub-pawns and then calls
 * OnPawnActionEnd in the same call. A missing pawn, missing parameters or parameters of another
 * type end it without touching the animator.
 */
using UnityEngine;
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionSetAnimationTrigger : PawnAction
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
            if (!(Parameters is PawnActionSetAnimationTriggerParameters))
            {
                OnPawnActionEnd();
                return;
            }
            var emitter = (PawnActionSetAnimationTriggerParameters)Parameters;
            pawn.SetAnimationTrigger(emitter.VariableID, emitter.SubPawns, emitter.SubPawnsCount);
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
                Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
            }
        }
    }
}
