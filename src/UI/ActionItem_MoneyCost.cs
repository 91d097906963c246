namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    using Cyrotor.UI;
    using Cyrotor.UI.Renderers;
    using Cyrotor.UI.Windows;

    /// <summary>
    /// Displays the money cost for <see cref="ActionItem"/>.
    /// </summary>
    public class ActionItem_MoneyCost : UIComponent, IActionAppendix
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
            // Nothing is shown for a zero or negative cost. The label is only updated while the
            // appendix is visible.
            this.UITransform.VisibleSelf = cost > FixedPoint.Zero;
            if (this.UITransform.VisibleSelf)
            {
                this.costLabel.Text = FormatUtils.FormatMoneyCost(cost, canAfford, true);
            }
        }
        #endregion

        #region IActionAppendix

        void IActionAppendix.LoadIfNecessary() => base.LoadIfNecessary();
        #endregion
    }
}
