/*
 * Parameters for the charge-blend pawn action: the defender taken from the pair of a melee fight
 * sequence, the distance before the path end that triggers the blend, and how long the blend
 * lasts.
 */
namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionBlendToChargeParameters : PresentationChoreographyActionParameters
    {
        public PresentationPawn Defender;

        public float TriggerChargeDistance;

        public float ChargeBlendDuration;

        public PawnActionBlendToChargeParameters(ref PawnMeleeFightSequence pawnMeleeFightSequence, float triggerChargeDistance, float chargeBlendDuration)
        {
            Defender = pawnMeleeFightSequence.Pair.DefenderPawn;
            TriggerChargeDistance = triggerChargeDistance;
            ChargeBlendDuration = chargeBlendDuration;
        }
    }
}
