/*
 * Carries the inputs for PawnActionSetAnimationBool: the animation variable to set, the boolean to
 * write, and the target sub-pawns with a count passed alongside the array.
 */
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionSetAnimationBoolParameters : PresentationChoreographyActionParameters
    {
        public int VariableID;

        public bool Value;

        public PresentationSubPawn[] SubPawns;

        /// <summary>
        /// Forwarded to SetAnimationBool as given; nothing here compares it with SubPawns.Length.
        /// </summary>
        public int SubPawnsCount;

        public PawnActionSetAnimationBoolParameters(int variableID, bool value, PresentationSubPawn[] subPawns, int subPawnsCount)
        {
            VariableID = variableID;
            Value = value;
            SubPawns = subPawns;
            SubPawnsCount = subPawnsCount;
        }
    }
}
