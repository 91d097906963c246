/*
 * Holds tooltip data for an affinity: its gameplay orientation, optional era star info and an
 * array of simulation event effects. Each is exposed through its provider interface, and a null
 * EraStarInfo means there is no star info.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Costs;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
    internal class AffinityTooltipTarget : TitleAndDescription, IGameplayOrientationProvider, IEraStarInfoProvider, ISimulationEventEffectsProvider
    {
        public GameplayOrientation GameplayOrientation { get; set; }

        #region IEraStarInfoProvider

        public EraStarInfo? EraStarInfo { get; set; }

        #endregion

        #region ISimulationEventEffectsProvider

        public SimulationEventEffect[] SimulationEventEffects { get; set; }

        #endregion
    }
}
