/*
 * Carries the inputs for PawnActionSetAnimationTrigger: the trigger variable to fire and the
 * target sub-pawns with a count passed alongside the array.
 */
using Cyrotor.Mercury.Data;

namespace Cyrotor.Mercury.Presentation
{
    public class PawnActionSetAnimationTriggerParameters : PresentationChoreographyActionParameters
    {
        public int VariableID;

        public PresentationSubPawn[] SubPawns;

        public int SubPawnsCount;

        public PawnActionSetAnimationTriggerParameters(int variableID, PresentationSubPawn[] subPawns, int subPawnsCount)
        {
            VariableID = variableID;
            SubPawns = subPawns;
            SubPawnsCount = subPawnsCount;
        }
    }
}
