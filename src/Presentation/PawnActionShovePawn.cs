/*
 * Pawn action that pushes the pawn straight away from an attacker for a set time. Start records
 * the direction from the attacker to the pawn and copies power and duration; each update counts
 * the duration down by scaled frame time and moves the pawn's transform along that direction,
 * ending once the remaining time reaches zero.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionShovePawn : PawnAction
    {
        private Vector3 startingPosition;

        private Vector3 shoveDirection;

        private float shovePower;

        private float shoveDuration;

        public override void StartPawnAction()
        {
            base.StartPawnAction();
            if (Parameters == null)
            {
                OnPawnActionEnd();
                return;
            }
            var emitter = Parameters as PawnActionShovePawnParameters;
            if (emitter == null)
            {
                OnPawnActionEnd();
                return;
            }

            startingPosition = pawn.Transform.position;

            // Points from attacker to pawn, so the push moves the pawn away; e.g. attacker at
            // (0,0,0) and pawn at (2,0,0) gives (1,0,0). Two pawns at the same point give a zero
            // vector and no movement.
            shoveDirection = Vector3.Normalize(startingPosition - emitter.Attacker.Transform.position);
            shovePower = emitter.ShovePower;
            shoveDuration = emitter.ShoveDuration;
        }

        public override void UpdatePawnAction()
        {
            base.UpdatePawnAction();

            // Frame time is scaled by the battle's choreography timescale, so both the countdown
            // and the distance follow it.
            float dt = Time.deltaTime * battle.GetChoreographyTimescale();
            shoveDuration -= dt;
            // The check comes before the move, so the frame that crosses zero does not move the
            // pawn.
            if (shoveDuration <= 0)
            {
                OnPawnActionEnd();
                return;
            }

            Vector3 currentPosition = pawn.Transform.position;

            // Per-frame displacement is direction × power × dt; e.g. power 4 for 0.5 s moves the
            // pawn a little under 2 units in total.
            currentPosition += shoveDirection * shovePower * dt;

            pawn.Transform.position = currentPosition;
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
}
