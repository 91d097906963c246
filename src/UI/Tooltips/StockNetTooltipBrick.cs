/*
 * Shows a stock section and a net section for a target that provides either value, each already
 * formatted. Bind stops with false if the base binding fails, then reads each value through an
 * optional interface cast, leaving it empty when the target lacks that interface. RefreshSection
 * shows or hides a header and its label together according to whether the value has text. Bind
 * returns true when at least one section has text.
 */
using UnityEngine;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class StockNetTooltipBrick : TooltipBrick
    {
        protected override bool Bind(string message, object target, object context)
        {
            bool refreshed = false;
            if (base.Bind(message, target, context) == false)
            {
                return false;
            }

            string stock = string.Empty;
            string net = string.Empty;

            // Stock
            IStockProvider stockProvider = target as IStockProvider;
            if (stockProvider != null)
            {
                stock = stockProvider.FormattedStock;
            }

            // Net
            INetProvider netProvider = target as INetProvider;
            if (netProvider != null)
            {
                net = netProvider.FormattedNet;
            }

            // Refresh
            refreshed |= this.RefreshSection(stock, this.stockHeader, this.stockLabel);
            // |= is used rather than || so the net section is still refreshed, and hidden when
            // empty, even after the stock section returned true.
            refreshed |= this.RefreshSection(net, this.netHeader, this.netLabel);

            return refreshed;
        }

        private bool RefreshSection(string value, UITransform header, UILabel label)
        {
            bool isValueNotEmpty = !string.IsNullOrEmpty(value);
            header.VisibleSelf = isValueNotEmpty;
            label.Text = value;
            label.UITransform.VisibleSelf = isValueNotEmpty;
            return isValueNotEmpty;
        }

        [SerializeField]
        private UITransform stockHeader;

        [SerializeField]
        private UILabel stockLabel;

        [SerializeField]
        private UITransform netHeader;

        [SerializeField]
        private UILabel netLabel;
    }
}
