/*
 * Holds the tooltip data for a squadron action: title and description, image, production and money
 * costs, resource prerequisites and a constructible definition. Most of these are settable by
 * whoever fills the tooltip. Culture and population costs are fixed at zero and always report as
 * not affordable.
 */
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Costs;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;


namespace Cyrotor.Mercury.UI
{
	public class SquadronActionTooltipTarget : TitleAndDescription, IImageProvider, ICostProvider, IMoneyCostProvider, IProductionCostProvider, IPopulationCostProvider, ICultureCostProvider, IResourcePrerequisitesProvider, IConstructibleDefinitionProvider
	{
		public UITexture Image { get; set; }
		public ProductionCostType ProductionCostType { get; set; }
		public FixedPoint ProductionCost { get; set; }
		public FixedPoint MoneyInstantCost { get; set; }
		/// <summary>
		/// Fixed values, independent of any binding: culture and population costs are zero and
		/// their affordability is always false.
		/// </summary>
		public FixedPoint CultureInstantCost { get { return FixedPoint.Zero; } }
		public bool CanAffordCultureCost { get { return false; } }
		public FixedPoint PopulationInstantCost { get { return FixedPoint.Zero; } }
		public bool CanAffordPopulationCost { get { return false; } }
		public ResourceAccessInfo[] ResourceAccessInfos { get; set; }
		/// <summary>
		/// Set independently of ResourceAccessInfos; nothing here keeps the two consistent.
		/// </summary>
		public int ResourceAccessInfosCount { get; set; }
		public ConstructibleDefinition ConstructibleDefinition { get; set; }
	}
}
