/*
 * Parameters for the look-at pawn action, built either around a target pawn with an explicit
 * rotation type or around a fixed world point. Both constructors take the same options for delay,
 * fast rotation, tolerance, rotation policy and angle offset.
 */
namespace Cyrotor.Mercury.Presentation
{
    using UnityEngine;

    public class PawnActionLookAtParameters : PresentationChoreographyActionParameters
    {
        public Vector3 Target;

        public PresentationPawn TargetPawn;

        public PawnRotationType RotationType;

        public RotationAnimationPolicy RotationPolicy;

        /// <summary>
        /// Both constructors overwrite this with their epsilon argument, which also defaults to 1.
        /// </summary>
        public float Epsilon = 1f;

        public bool PrepareMovement;

        /// <summary>
        /// The look-at action uses Delay only when FastRotate is false.
        /// </summary>
        public bool Delay;
        
        public bool FastRotate;
        
        public bool IgnoreAngleOffset;

        public PawnActionLookAtParameters(PresentationPawn targetPawn, bool prepareMovement, bool delay, bool fastRotate, PawnRotationType type, float epsilon = 1f, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, bool ignoreAngleOffset = false)
        {
            TargetPawn = targetPawn;
            PrepareMovement = prepareMovement;
            Delay = delay;
            FastRotate = fastRotate;
            RotationType = type;
            RotationPolicy = policy;
            Epsilon = epsilon;
            IgnoreAngleOffset = ignoreAngleOffset;
        }

        /// <summary>
        /// This constructor leaves TargetPawn null and RotationType at the enum's default value.
        /// </summary>
        public PawnActionLookAtParameters(Vector3 target, bool prepareMovement, bool delay, bool fastRotate, float epsilon = 1f, RotationAnimationPolicy policy = RotationAnimationPolicy.Unset, bool ignoreAngleOffset = false)
        {
            Target = target;
            PrepareMovement = prepareMovement;
            Delay = delay;
            FastRotate = fastRotate;
            RotationPolicy = policy;
            Epsilon = epsilon;
            IgnoreAngleOffset = ignoreAngleOffset;
        }
    }
}
