/*
 * Shows an action's population cost, hides itself when the cost is zero, and marks the text as
 * unaffordable when the caller says it cannot be paid.
 */
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.UI;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Windows;

    /// <summary>
    /// Display population cost for <see cref="ActionItem"/>.
    /// </summary>
    public class ActionItem_PopulationCost : UIComponent, IActionAppendix
    {
        #region Editor

        [UnityEngine.SerializeField]
        private UILabel costLabel;

        #endregion

        #region Public API

        /// <summary>
        /// Refresh the display of the cost with the given count.
        /// </summary>
        public void Refresh(FixedPoint count, bool canAfford)
        {
            // Unlike the money and unit cost appendices, this one shows any nonzero value, so a
            // negative count is displayed too.
            this.UITransform.VisibleSelf = count != FixedPoint.Zero;
            if (this.UITransform.VisibleSelf)
            {
                string populationCost = FormatUtils.FormatPopulationCost(count);
                if (!canAfford)
                {
                    // The unaffordable styling wraps the cost string after it has been formatted.
                    populationCost = FormatUtils.FormatAsUnaffordable(populationCost);
                }
                this.costLabel.Text = populationCost;
            }
        }
        #endregion

        #region IActionAppendix

        void IActionAppendix.LoadIfNecessary() => base.LoadIfNecessary();
        #endregion
    }
}
