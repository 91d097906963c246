/*
 * Carries the inputs for PawnActionSetAnimationInt: the animation variable to set, the integer to
 * write, and the target sub-pawns with a count passed alongside the array.
 */
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionSetAnimationIntParameters : PresentationChoreographyActionParameters
    {
        public int VariableID;

        public int Value;

        public PresentationSubPawn[] SubPawns;

        /// <summary>
        /// Forwarded to SetAnimationInt as given; nothing here compares it with SubPawns.Length.
        /// </summary>
        public int SubPawnsCount;

        public PawnActionSetAnimationIntParameters(int variableID, int value, PresentationSubPawn[] subPawns, int subPawnsCount)
        {
            VariableID = variableID;
            Value = value;
            SubPawns = subPawns;
            SubPawnsCount = subPawnsCount;
        }
    }
}
