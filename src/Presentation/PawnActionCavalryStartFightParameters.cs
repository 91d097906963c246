/*
 * Parameter object holding only an integer attack type, passed through the choreography parameter
 * base.
 */
namespace Cyrotor.Mercury.Presentation
{
    internal class PawnActionCavalryStartFightParameters : PresentationChoreographyActionParameters
    {
        public int AttackType;

        public PawnActionCavalryStartFightParameters(int attackType)
        {
            this.AttackType = attackType;
        }
    }
}
