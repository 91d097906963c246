/*
 * Pawn action that plays a protection animation, either by requesting it and waiting for a
 * completion callback or by jumping straight to the front protection animation. An optional
 * required meta state turns the action into a no-op when the pawn is in any other state. Start may
 * end the action directly; otherwise UpdatePawnAction polls the animationSet flag, which the
 * AnimationSet callback raises, and also ends the action once the pawn has died.
 */
using UnityEngine;
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionSetProtectionAnimation : PawnAction
    {
        /// <summary>
        /// Raised by the AnimationSet callback or by the teleport branch; checked in both Start and
        /// Update to decide when to end.
        /// </summary>
        private bool animationSet = false;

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

            if (!(Parameters is PawnActionSetProtectionAnimationParameters preActionData))
            {
                // A wrong parameters type is logged as an error before ending, unlike a null pawn
                // or null parameters.
                Diagnostics.LogError("SetProtectAnimation Parameters invalid!");
                OnPawnActionEnd();
                return;
            }

            var Protect = preActionData.Protect;
            var Delay = preActionData.Delay;
            var RequiredMetaState = preActionData.RequiredMetaState;
            // Invalid means no requirement. E.g. RequiredMetaState IdleDefend with the pawn in any
            // other meta state ends the action without animating, logging the skip only under
            // VerboseLog.
            if (RequiredMetaState != AnimationMetaState.Invalid)
            {
                if (pawn.AnimationMetaState != RequiredMetaState)
                {
                    if (PresentationChoreographyAction.VerboseLog)
                    {
                        Diagnostics.Log("[PresentationChoreography] SetProtectAnimation skipped on {0} due to AnimationMetaState {1} while required is {2}.", pawn, pawn.AnimationMetaState, RequiredMetaState);
                    }
                    OnPawnActionEnd();
                    return;
                }
            }

            if (!preActionData.TeleportToAnimation)
            {
                pawn.SetProtectAnimation(Protect, Delay, AnimationSet);
            }
            else
            {
                // This branch always uses the front protection type, whatever Protect holds, and
                // marks the animation as set at once so the check below ends the action in this
                // call.
                pawn.TeleportToProtectAnimation(ProtectAnimationType.Front);
                animationSet = true;
            }

            // In the request branch animationSet is still false here unless SetProtectAnimation
            // invoked the callback during the call, so the action stays running for
            // UpdatePawnAction to finish.
            if (animationSet)
            OnPawnActionEnd();
        }

        public override void UpdatePawnAction()
        {
            base.UpdatePawnAction();
            // A dead pawn ends the action even if the callback never arrived, so a pawn killed
            // mid-animation does not keep it running.
            if (animationSet || pawn.IsDead)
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

        private void AnimationSet(PresentationPawn presentationPawn)
        {
            animationSet = true;
        }
    }

    public class PawnActionSetProtectionAnimationParameters : PresentationChoreographyActionParameters
    {
        public ProtectAnimationType Protect;
        public AnimationMetaState RequiredMetaState;
        public bool TeleportToAnimation;
        public bool Delay;

        /// <summary>
        /// Only protect is required; by default there is no meta-state requirement, no teleport and
        /// no delay.
        /// </summary>
        public PawnActionSetProtectionAnimationParameters(ProtectAnimationType protect, AnimationMetaState requiredMetaState = AnimationMetaState.Invalid, bool teleportToAnimation = false, bool delay = false)
        {
            Protect = protect;
            RequiredMetaState = requiredMetaState;
            TeleportToAnimation = teleportToAnimation;
            Delay = delay;
        }
    }
}
