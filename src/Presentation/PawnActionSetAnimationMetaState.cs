/*
 * Pawn action that asks the pawn to switch to an animation meta state and, unlike the immediate
 * setters, ends only when the pawn reports back through the MetaStateSet callback. A missing pawn,
 * missing parameters or parameters of the wrong type end it at once. The parameters class below
 * carries the target state, a delay flag and the sub-pawns.
 */
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionSetAnimationMetaState : PawnAction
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
            if (!(Parameters is PawnActionSetAnimationMetaStateParameters preActionData))
            {
                OnPawnActionEnd();
                return;
            }
            // OnPawnActionEnd is not called here; completion depends entirely on
            // SetAnimationMetaState invoking MetaStateSet.
            pawn.SetAnimationMetaState(preActionData.State, preActionData.Delay, MetaStateSet, preActionData.SubPawns);
        }

        protected override void OnTimedOut()
        {
            battle.OnTimeOut();
            if (!PresentationChoreographyAction.EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
            }
        }

        /// <summary>
        /// Callback handed to SetAnimationMetaState; it ignores its pawn argument and ends the
        /// action.
        /// </summary>
        private void MetaStateSet(PresentationPawn presentationPawn)
        {
            OnPawnActionEnd();
        }
    }

    public class PawnActionSetAnimationMetaStateParameters : PresentationChoreographyActionParameters
    {
        public AnimationMetaState State;

        public bool Delay;

        public PresentationSubPawn[] SubPawns;

        public bool IgnoreLock;

        /// <summary>
        /// State, Delay and SubPawns are forwarded unchanged to SetAnimationMetaState by the action
        /// above.
        /// </summary>
        public PawnActionSetAnimationMetaStateParameters(AnimationMetaState state, bool delay, PresentationSubPawn[] subPawns, bool ignoreLock = false)
        {
            State = state;
            Delay = delay;
            SubPawns = subPawns;
            IgnoreLock = ignoreLock;
        }
    }
}
