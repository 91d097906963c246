/*
 * Bundles what is needed to load one unit's pawns: the pawn definitions, the unit info, its
 * battle-group role, a coroutine and the index of the current definition. The constructor leaves
 * the coroutine null and starts the index at 0.
 */
using Cyrotor.Mercury.Data.World;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor;

namespace Cyrotor.Mercury.Presentation
{
    public struct PawnDefinitionsToLoad<T> where T : IInfoWithSimulationEntityGUID
    {
        public PresentationPawnDefinition[] PawnDefinitions;
        public T UnitInfo;
        public BattleGroupRoleType BattleGroupRole;
        public PresentationCoroutine Coroutine;
        public int CurrentPawnDefinitionIndex;


        public PawnDefinitionsToLoad(PresentationPawnDefinition[] pawnDefinitions, ref T unitInfo, BattleGroupRoleType battleGroupRole)
        {
            this.PawnDefinitions = pawnDefinitions;
            this.UnitInfo = unitInfo;
            this.BattleGroupRole = battleGroupRole;
            this.Coroutine = null;
            CurrentPawnDefinitionIndex = 0;
        }
    }
}
