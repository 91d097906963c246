/*
 * Carries the PresentationPawn.Rotate value that UnitActionRotatePawns passes by reference to
 * DoRotatePawns.
 */
namespace Cyrotor.Mercury.Presentation
{
    public class UnitActionRotatePawnsParameters : PresentationChoreographyActionParameters
    {
        public PresentationPawn.Rotate Rotate;

        public UnitActionRotatePawnsParameters(PresentationPawn.Rotate rotate)
        {
            this.Rotate = rotate;
        }
    }
}
