using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Tooltips;

namespace Cyrotor.Mercury.UI
{
    /// <summary>
    /// Provides a specific tooltip target for the military system.
    /// </summary>
    public class MilitarySingleStatTooltipTarget : TitleAndDescription, IArmyGUIDProvider, IBreakdownOptionsProvider, IUnitGUIDProvider
    {
        /// <summary>
        /// Gets or sets the identifier of one army.
        /// </summary>
        public SimulationEntityGUID ArmyGUID { get; set; }
        /// <summary>
        /// Gets or sets the identifier of one unit.
        /// </summary>
        public SimulationEntityGUID UnitGUID { get; set; }
        /// <summary>
        /// Breakdowns requested through this target use the ZeroValue option.
        /// </summary>
        BreakdownOptions IBreakdownOptionsProvider.Options => BreakdownOptions.ZeroValue;

        /// <summary>
        /// Both identifiers are reset to Zero so a reused tooltip target keeps no army or unit.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            this.ArmyGUID = SimulationEntityGUID.Zero;
            this.UnitGUID = SimulationEntityGUID.Zero;
        }
    }
}
