/*
 * Shows an action's unit-cap cost; it stays hidden unless the cost is positive and is marked
 * unaffordable when the caller says so.
 */
namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.UI;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Windows;

    /// <summary>
    /// Displays the unit cost for <see cref="ActionItem"/>.
    /// </summary>
    public class ActionItem_UnitCost : UIComponent, IActionAppendix
    {
        #region Editor

        [UnityEngine.SerializeField]
        private UILabel costLabel;

        #endregion

        #region Public API

        /// <summary>
        /// Refresh the display of the cost with the given count.
        /// </summary>
        public void Refresh(FixedPoint cost, bool canAfford)
        {
            this.UITransform.VisibleSelf = cost > FixedPoint.Zero;
            if (this.UITransform.VisibleSelf)
            {
                // The cost is negated before formatting, so a cost of 2 reaches FormatCost as -2
                // under the unit cap resource type.
                this.costLabel.Text = FormatUtils.FormatCost(-cost, UIResourceType.UnitCap);
                if (!canAfford)
                {
                    // Wraps the text that was just written, so the cost is formatted once and the
                    // unaffordable marking is layered over it.
                    this.costLabel.Text = FormatUtils.FormatAsUnaffordable(this.costLabel.Text);
                }
            }
        }
        #endregion

        #region IActionAppendix

        void IActionAppendix.LoadIfNecessary() => base.LoadIfNecessary();
        #endregion
    }
}
