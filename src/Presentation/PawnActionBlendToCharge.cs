/*
 * Pawn action that switches a moving pawn into a charge blend once it comes within a set distance
 * of the end of its path. Its parameters supply the defender, the trigger distance and the blend
 * duration. Start turns the distance into a path-progress threshold. Each update then either
 * triggers the blend and ends, or ends because the pawn has stopped moving.
 */
namespace Cyrotor.Mercury.Presentation
{
    using UnityEngine;

    public class PawnActionBlendToCharge : PawnAction
    {
        private PresentationPawn defender;

        private float triggerChargeDistance;

        private float triggerChargePercentage;

        private float blendChargeDuration;

        public override void SetPawnActionParameters(PresentationChoreographyActionParameters pawnActionParameters)
        {
            base.SetPawnActionParameters(pawnActionParameters);
            if (!(pawnActionParameters is PawnActionBlendToChargeParameters pawnActionBlendToChargeParameters))
            {
                OnPawnActionEnd();
                return;
            }
            // The action continues only when bit 65536 is set in the pawn's
            // AnimationCapabilitiesAny mask; otherwise it ends before any parameter is stored.
            if (((ulong)pawn.AnimationCapabilitiesAny & 65536u) == 0)
            {
                OnPawnActionEnd();
                return;
            }
            defender = pawnActionBlendToChargeParameters.Defender;
            triggerChargeDistance = pawnActionBlendToChargeParameters.TriggerChargeDistance;
            blendChargeDuration = pawnActionBlendToChargeParameters.ChargeBlendDuration;
        }

        public override void StartPawnAction()
        {
            base.StartPawnAction();
            if (!pawn.IsMoving())
            {
                OnPawnActionEnd();
            }
            float totalPathLength = pawn.TotalPathLength;
            // Example: a trigger distance of 3 on a path of length 12 gives 1 - 3/12 = 0.75, so
            // the blend starts at 75% progress. A trigger distance at or beyond the path length
            // clamps to 0.
            triggerChargePercentage = Mathf.Clamp01(1f - triggerChargeDistance / totalPathLength);
        }

        public override void UpdatePawnAction()
        {
            base.UpdatePawnAction();
            if (pawn.IsMoving())
            {
                if (pawn.IsCharging && pawn.TotalPathProgressionPercent >= triggerChargePercentage)
                {
                    pawn.MovementFSM.BlendToCharge(blendChargeDuration);
                    OnPawnActionEnd();
                }
                else if (pawn.TotalPathProgressionPercent == 0f && pawn.MoveAlongState == PresentationUnit.MoveAlongPathState.Setup)
                {
                    pawn.MovementFSM.BlendToCharge(blendChargeDuration);
                    OnPawnActionEnd();
                }
            }
            else
            {
                OnPawnActionEnd();
            }
        }

        protected override void OnTimedOut()
        {
            // The battle is always told of the timeout, but the error is logged only when the
            // fail-safe lifetime does not end the action.
            battle.OnTimeOut();
            if (!EndActionOnFailSafeLifeTime)
            {
                Diagnostics.LogError("PawnAction(" + ShortPawnActionName + ") has timed out!");
            }
        }
    }
}
