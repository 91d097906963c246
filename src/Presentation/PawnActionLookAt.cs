/*
 * Pawn action that turns its pawn toward another pawn or toward a point, and ends when that
 * rotation finishes. Start issues one rotation request and keeps its id. The rotation system calls
 * back when the rotation completes. Each update ends the action early if the pawn is gone, dead,
 * or now serving a different request.
 */
namespace Cyrotor.Mercury.Presentation
{
    using UnityEngine;

    public class PawnActionLookAt : PawnAction
    {
        private int rotationIndex;

        public override void StartPawnAction()
        {
            base.StartPawnAction();
            if (Parameters == null)
            {
                OnPawnActionEnd();
                return;
            }
            PawnActionLookAtParameters pawnActionLookAtParameters = Parameters as PawnActionLookAtParameters;
            if (pawnActionLookAtParameters == null)
            {
                OnPawnActionEnd();
                return;
            }
            if (pawn == null)
            {
                OnPawnActionEnd();
                return;
            }
            if (pawnActionLookAtParameters.RotationType == PawnRotationType.LookAtPawn)
            {
                rotationIndex = pawn.SetPawnToLook(pawnActionLookAtParameters.TargetPawn, pawnActionLookAtParameters.Epsilon, pawnActionLookAtParameters.RotationPolicy, OnRotationCompleted);
            }
            else
            {
                Vector3 position;
                // A zero Target counts as no target, so the target pawn's position is used
                // instead; even a real target exactly at the origin is replaced this way when a
                // target pawn is set.
                if (pawnActionLookAtParameters.Target == Vector3.zero && pawnActionLookAtParameters.TargetPawn != null)
                {
                    position = pawnActionLookAtParameters.TargetPawn.Transform.position;
                }
                else
                {
                    position = pawnActionLookAtParameters.Target;
                }
                Vector3 direction;
                // With IgnoreAngleOffset set, the pawn aims straight along the flattened vector to
                // the point instead of asking the pawn for its facing direction.
                if (pawnActionLookAtParameters.IgnoreAngleOffset)
                {
                    direction = (position - pawn.Transform.position).Flatten();
                }
                else
                {
                    direction = pawn.GetFacingDirection(position);
                }
                // Delay is applied only when FastRotate is off.
                rotationIndex = pawn.SetDirectionToLook(direction, pawnActionLookAtParameters.Epsilon, pawnActionLookAtParameters.Delay && !pawnActionLookAtParameters.FastRotate, pawnActionLookAtParameters.RotationPolicy, OnRotationCompleted);
            }
            // If no turn is under way, the action ends now; the status check avoids a second end
            // when the action already ended during the request.
            if (!pawn.IsTurning && actionStatus != ActionStatus.Ended)
            {
                OnPawnActionEnd();
            }
        }

        public override void UpdatePawnAction()
        {
            base.UpdatePawnAction();
            if (pawn == null || pawn.IsDead)
            {
                OnPawnActionEnd();
            }
            else if (pawn.RotationFSM.RequestID != rotationIndex)
            {
                pawn.RotationFSM.RemoveDelegate(OnRotationCompleted);
                OnPawnActionEnd();
            }
        }

        protected override void OnTimedOut()
        {
            battle.OnTimeOut();
            if (!EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
            }
        }

        private void OnRotationCompleted(PresentationPawn pawn)
        {
            OnPawnActionEnd();
        }
    }
}
