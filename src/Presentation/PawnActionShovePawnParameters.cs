/*
 * Carries the inputs for PawnActionShovePawn: the attacker to push away from, the speed in units
 * per scaled second, and the time the push lasts.
 */
using UnityEngine;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionShovePawnParameters : PresentationChoreographyActionParameters
    {
        public PresentationPawn Attacker;
        public float ShovePower;
        public float ShoveDuration;

        public PawnActionShovePawnParameters(PresentationPawn attacker, float shovePower, float shoveDuration)
        {
            Attacker = attacker;
            ShovePower = shovePower;
            ShoveDuration = shoveDuration;
        }
    }
}
