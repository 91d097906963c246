/*
 * Pawn action that switches the pawn's movement state machine to a new movement type over a given
 * duration, optionally clearing the pawn's charging flag first, and ends in the same call. The
 * parameters class below defaults to keeping the charge and to a zero duration.
 */
using UnityEngine;
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Sandbox;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionSetMovementType : PawnAction
    {
        public override void StartPawnAction()
        {
            // Unlike the animation setters, the pawn null check runs before base.StartPawnAction,
            // so a missing pawn ends the action without the base start running.
            if (pawn == null)
            {
                OnPawnActionEnd();
                return;
            }
            base.StartPawnAction();
            if (Parameters == null)
            {
                OnPawnActionEnd();
                return;
            }
            if (!(Parameters is PawnActionSetMovementTypeParameters))
            {
                OnPawnActionEnd();
                return;
            }
            var emitter = (PawnActionSetMovementTypeParameters)Parameters;
            // IsCharging is only ever cleared here, never set; with the default KeepCharging of
            // true the flag is left as it was.
            if (!emitter.KeepCharging)
            {
                pawn.IsCharging = false;
            }
            // Duration is forwarded as-is: 0 from the one-argument constructor, the caller's value
            // from the others.
            float animationDuration = emitter.Duration;
            pawn.MovementFSM.ChangeMovementType(emitter.MovementType, animationDuration);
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

    public class PawnActionSetMovementTypeParameters : PresentationChoreographyActionParameters
    {
        public UnitMovementType MovementType;

        /// <summary>
        /// These initializers are overwritten, since every constructor assigns all three fields.
        /// </summary>
        public float Duration = 0;

        public bool KeepCharging = true;

        public PawnActionSetMovementTypeParameters(UnitMovementType movementType)
        {
            MovementType = movementType;
            KeepCharging = true;
            Duration = 0;
        }

        public PawnActionSetMovementTypeParameters(UnitMovementType movementType, float duration)
        {
            MovementType = movementType;
            KeepCharging = true;
            Duration = duration;
        }

        /// <summary>
        /// Only this overload lets a caller clear IsCharging, by passing keepCharging as false.
        /// </summary>
        public PawnActionSetMovementTypeParameters(UnitMovementType movementType, float duration, bool keepCharging)
        {
            MovementType = movementType;
            KeepCharging = keepCharging;
            Duration = duration;
        }
    }
}
