/*
 * Chain event that sends a pawn straight at a target and stops it at fight distance, by queuing a
 * single forced-charge move action on the unit action.
 */
namespace Cyrotor.Mercury.Presentation
{
    using Cyrotor.Mercury.Data.World;
    using System.Collections.Generic;
    using UnityEngine;

    public class ChainRLUDSEvent_ChargeMovement : ChainRLUDSEvent
    {
        public PresentationPawn Target;

        public ChainRLUDSEvent_ChargeMovement(PresentationPawn pawn, float time, float expectedDuration, PresentationPawn target) : base(pawn, time, expectedDuration)
        {
            this.Target = target;
        }

        public override bool Execute(UnitAction unitAction, int groupAction, ChainRLUDSEvent.EventComplete uponCompletion)
        {
            if (!base.Execute(unitAction, groupAction, uponCompletion))
            {
                return false;
            }

            // Both positions are flattened before subtracting, so height differences do not count
            // toward the distance.
            Vector3 toTarget = PawnHelper.Flatten(this.Target.Transform.position) - PawnHelper.Flatten(this.pawn.Transform.position);
            float fightDistance = Presentation.PresentationChoreographyController.GetFightDistance(pawn, Target, false, true);
            // Example: a target 10 units away with a fight distance of 2 gives a run of 8 along
            // the direction to the target.
            float runDistance = toTarget.magnitude - fightDistance;

            // If the pawn is already at or inside fight distance, no move is queued, but Execute
            // still returns true.
            if (runDistance > 0f)
            {
                // The path has exactly two points: where the pawn stands now and the stop point
                // short of the target.
                List<Vector3> points = new List<Vector3>(2)
                {
                    this.pawn.Transform.position,
                    this.pawn.Transform.position + toTarget.normalized * runDistance
                };


                PresentationPawn.MoveAlongPoints moveAlongPoints = new PresentationPawn.MoveAlongPoints(points, UnitMovementType.ForceCharge, false, false, true, false);
                PawnActionMove action = unitAction.CreatePawnAction<PawnActionMove>(this.pawn, ActionScope.None, false, groupAction);
                action.SetPawnActionParameters(new PawnActionMoveParameters(moveAlongPoints, true));
                SetPawnAction(action);
            }
            return true;
        }
    }
}
