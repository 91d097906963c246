/*
 * Shows the money stock and the net money change of a target that provides them, each formatted
 * and inserted into a localized format string. Bind fails when the base bind fails or the target
 * is not an IMoneyProvider.
 */
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor;
using Cyrotor.Graphics.Data;
using Cyrotor.Mercury;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Framework;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class MoneyTooltipBrick : TooltipBrick
    {
        [SerializeField]
        private UILabel moneyStockLabel = null;
        [SerializeField]
        private UILabel moneyNetLabel = null;

        protected override bool Bind(string message, object target, object context)
        {
            if (!base.Bind(message, target, context))
            {
                return false;
            }

            var moneyProvider = target as IMoneyProvider;
            if (moneyProvider == null)
            {
                return false;
            }

            // Stock and net use different FormatAmount arguments: the net passes true in the
            // second and fourth arguments and 0 instead of 3.
            this.moneyStockLabel.Text = Utils.TextUtils.Localize("%ResourceMoneyStockFormat", Utils.FormatUtils.FormatAmount(moneyProvider.MoneyStock, false, Rounding.Zero, false, 3, false), false);
            this.moneyNetLabel.Text = Utils.TextUtils.Localize("%ResourceMoneyNetFormat", Utils.FormatUtils.FormatAmount(moneyProvider.MoneyNet, true, Rounding.Zero, true, 0, false), false);

            return true;
        }
    }
}
