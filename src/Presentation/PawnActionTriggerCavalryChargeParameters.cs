/*
 * Carries the inputs for PawnActionTriggerCavalryCharge: the defender, which side dies, whether
 * the defender is available, and an optional forced Choice value for the defender.
 */
namespace Cyrotor.Mercury.Presentation
{
    internal class PawnActionTriggerCavalryChargeParameters : PresentationChoreographyActionParameters
    {
        public PresentationPawn Defender;

        public bool ChargeAttackerDies;

        public bool ChargeDefenderDies;

        public bool IsDefenderAvailable;

        /// <summary>
        /// -1, the default, means no forced choice; any other value is written to the defender's
        /// Choice variable when SetTargetChoice is true.
        /// </summary>
        public int ForcedChoice;

        /// <summary>
        /// Defaults to true, so a forced choice applies unless the caller turns it off.
        /// </summary>
        public bool SetTargetChoice;

        public PawnActionTriggerCavalryChargeParameters(PresentationPawn defender, bool chargeAttackerDies, bool chargeDefenderDies, bool isDefenderAvailable, int forcedChoice = -1, bool setTargetChoice = true)
        {
            Defender = defender;
            ChargeAttackerDies = chargeAttackerDies;
            ChargeDefenderDies = chargeDefenderDies;
            IsDefenderAvailable = isDefenderAvailable;
            ForcedChoice = forcedChoice;
            SetTargetChoice = setTargetChoice;
        }
    }
}
