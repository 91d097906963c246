/*
 * Holds tooltip data for raising a reservist: title and description plus a constructible, a
 * population cost and whether that cost can be afforded.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Costs;
using Cyrotor.UI;
using Cyrotor;

namespace Cyrotor.Mercury.UI
{
    public class AffinityRaiseReservistTooltipTarget : TitleAndDescription, IConstructibleDefinitionProvider, IPopulationCostProvider
    {
        public ConstructibleDefinition ConstructibleDefinition { get; set; }
        public FixedPoint PopulationInstantCost { get; set; }
        public bool CanAffordPopulationCost { get; set; }
    }
}
