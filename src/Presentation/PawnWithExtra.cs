/*
 * Pairs a main pawn with an optional array of extra pawns. ToString appends "Multi Kill:" and the
 * extras' text, comma-separated, directly after the pawn's own text, and only when the array is
 * not null.
 */
namespace Cyrotor.Mercury.Presentation
{
    using System.Linq;

    public struct PawnWithExtra
    {
        public PresentationPawn Pawn;
        public PresentationPawn[] ExtraPawns;

        public PawnWithExtra(PresentationPawn pawn, PresentationPawn[] extraPawns)
        {
            this.Pawn = pawn;
            this.ExtraPawns = extraPawns;
        }

        public override string ToString()
        {
            string result = this.Pawn.ToString();
            if (this.ExtraPawns != null)
            {
                result = result + "Multi Kill: " + string.Join(", ", this.ExtraPawns.Select((PresentationPawn pawn)=> pawn.ToString()).ToArray());
            }

            return result;
        }
    }
}
