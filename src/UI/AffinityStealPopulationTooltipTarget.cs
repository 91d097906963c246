/*
 * Holds tooltip data for stealing population: a settlement GUID and a culture cost with its
 * affordability flag, on top of title and description.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Costs;
using Cyrotor.UI;
using Cyrotor.Mercury.Simulation;
using Cyrotor;

namespace Cyrotor.Mercury.UI
{
    public class AffinityStealPopulationTooltipTarget : TitleAndDescription, ISettlementGUIDProvider, ICultureCostProvider
    {
        public bool CanAffordCultureCost { get; set; }
        public FixedPoint CultureInstantCost { get; set; }
        public SimulationEntityGUID SettlementGUID { get; set; }
        /// <summary>
        /// After the base reset, this zeroes the culture cost, sets affordability to false and
        /// resets the GUID to SimulationEntityGUID.Zero.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            CanAffordCultureCost = false;
            CultureInstantCost = FixedPoint.Zero;
            SettlementGUID = SimulationEntityGUID.Zero;
        }
    }
}
