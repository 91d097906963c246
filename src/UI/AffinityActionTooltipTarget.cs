/*
 * Holds tooltip data for an affinity action: image, production, money, culture and population
 * costs with their affordability flags, resource prerequisites and a constructible. Tooltip code
 * reads these through the provider interfaces.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Costs;
using Cyrotor.UI;
using Cyrotor;

namespace Cyrotor.Mercury.UI
{
    public class AffinityActionTooltipTarget : TitleAndDescription, IImageProvider, ICostProvider, IMoneyCostProvider, IProductionCostProvider, IPopulationCostProvider, ICultureCostProvider, IResourcePrerequisitesProvider, IConstructibleDefinitionProvider
    {
        public UITexture Image { get; set; }
        public ProductionCostType ProductionCostType { get; set; }
        public FixedPoint ProductionCost { get; set; }
        public FixedPoint MoneyInstantCost { get; set; }
        public FixedPoint CultureInstantCost { get; set; }
        public bool CanAffordCultureCost { get; set; }
        public FixedPoint PopulationInstantCost { get; set; }
        public bool CanAffordPopulationCost { get; set; }
        public ResourceAccessInfo[] ResourceAccessInfos { get; set; }
        public int ResourceAccessInfosCount { get; set; }
        public ConstructibleDefinition ConstructibleDefinition { get; set; }
        /// <summary>
        /// After the base title and description reset, this zeroes the production, money and
        /// population costs, sets population affordability to false and clears the resource
        /// prerequisites and constructible. ResourceAccessInfosCount becomes -1, not 0, next to the
        /// null array.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            ProductionCost = FixedPoint.Zero;
            MoneyInstantCost = FixedPoint.Zero;
            PopulationInstantCost = FixedPoint.Zero;
            CanAffordPopulationCost = false;
            ResourceAccessInfos = null;
            ResourceAccessInfosCount = -1;
            ConstructibleDefinition = null;
        }
    }
}
