/*
 * Pairs a pawn with its measured distance so lists can be sorted and trimmed by range.
 */
namespace Cyrotor.Mercury.Presentation
{
    public struct PawnWithDistance
    {
        public PresentationPawn Pawn;
        public float Distance;

        public PawnWithDistance(PresentationPawn pawn, float distance)
        {
            this.Pawn = pawn;
            this.Distance = distance;
        }
    }
}
