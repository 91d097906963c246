/*
 * Holds the data that a tooltip reads for one army action. Besides the title and description from
 * its base class, it carries an image, production, money, population and unit costs with their
 * affordability flags, resource access entries, a settlement starting package and a constructible
 * definition. Callers set each of these through its property.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Costs;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
	public class ArmyActionTooltipTarget : TitleAndDescription, IImageProvider, ICostProvider, IMoneyCostProvider, IProductionCostProvider, IPopulationCostProvider, ICultureCostProvider, IResourcePrerequisitesProvider, ISettlementStartingPackageProvider, IConstructibleDefinitionProvider, IUnitCostProvider
	{
		public UITexture Image { get; set; }

		public ProductionCostType ProductionCostType { get; set; }

		public FixedPoint ProductionCost { get; set; }

		public FixedPoint MoneyInstantCost { get; set; }

		/// <summary>
		/// Culture cost cannot be set: the cost is always zero and CanAffordCultureCost is always
		/// false.
		/// </summary>
		public FixedPoint CultureInstantCost => FixedPoint.Zero;

		public bool CanAffordCultureCost { get; } = false;

		public FixedPoint PopulationInstantCost { get; set; }

		public bool CanAffordPopulationCost { get; set; }

		public FixedPoint UnitInstantCost { get; set; }

		public bool CanAffordUnitCost { get; set; }

		public ResourceAccessInfo[] ResourceAccessInfos { get; set; }

		public int ResourceAccessInfosCount { get; set; }

		public SettlementStartingPackageDefinition SettlementStartingPackageDefinition { get; set; }

		public ConstructibleDefinition ConstructibleDefinition { get; set; }
	}
}
