/*
 * Holds the values shown in a settlement action tooltip: image, costs, affordability, status with
 * duration, resources and starting package. Through its provider interfaces, tooltip code reads
 * whichever parts apply. The panel fills costs and status on every refresh, and Clear resets the
 * fields listed there to their empty values.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Costs;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Tooltip Button Target for Settlement action
    /// </summary>
    public class SettlementActionTooltipTarget : TitleAndDescription, IImageProvider, ICostProvider, IMoneyCostProvider, IProductionCostProvider, IPopulationCostProvider, ICultureCostProvider, IResourcePrerequisitesProvider, IStatusWithDurationProvider, ISettlementStartingPackageProvider
    {
        /// <summary>
        /// Null means no status; StatusDefinitionName then reads as StaticString.Empty.
        /// </summary>
        public StatusDefinition Status = null;
        /// <summary>
        /// -1 marks no duration set, and Clear restores it.
        /// </summary>
        public int StatusDuration = -1;
        public SettlementStartingPackageDefinition SettlementStartingPackageDefinition;

        /// <summary>
        /// The owning item sets this in BindTooltip, falling back to UITexture.None.
        /// </summary>
        public UITexture Image
        {
            get;
            set;
        }
        public ProductionCostType ProductionCostType
        {
            get;
            set;
        }

        public FixedPoint ProductionCost
        {
            get;
            set;
        }

        public FixedPoint MoneyInstantCost
        {
            get;
            set;
        }
        public FixedPoint CultureInstantCost{ get; set;}
        public bool CanAffordCultureCost { get; set; }
        /// <summary>
        /// Filled from the action's population cost on each panel refresh.
        /// </summary>
        public FixedPoint PopulationInstantCost { get; set; }
        /// <summary>
        /// Set from the absence of the NotEnoughPopulation failure flag, not from a comparison made
        /// here.
        /// </summary>
        public bool CanAffordPopulationCost { get; set; }
        public ResourceAccessInfo[] ResourceAccessInfos { get; set; }
        /// <summary>
        /// Clear sets this to -1, the same unset marker as StatusDuration.
        /// </summary>
        public int ResourceAccessInfosCount { get; set; }

        /// <inheritdoc/>
        StaticString IStatusWithDurationProvider.StatusDefinitionName => Status?.Name ?? StaticString.Empty;

        /// <inheritdoc/>
        int IStatusWithDurationProvider.StatusDuration => StatusDuration;

        /// <inheritdoc />
        SettlementStartingPackageDefinition ISettlementStartingPackageProvider.SettlementStartingPackageDefinition => SettlementStartingPackageDefinition;

        /// <inheritdoc />
        public override void Clear()
        {
            // The base fields are reset first, then this class's own fields.
            base.Clear();
            Image = UITexture.None;
            ProductionCost = FixedPoint.Zero;
            MoneyInstantCost = FixedPoint.Zero;
            PopulationInstantCost = FixedPoint.Zero;
            CanAffordPopulationCost = false;
            ResourceAccessInfos = null;
            ResourceAccessInfosCount = -1;
            Status = null;
            StatusDuration = -1;
            SettlementStartingPackageDefinition = null;
        }
    }
}
