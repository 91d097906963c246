/*
 * Shows the growth progress of the army under the cursor: a gauge filled to the floored growth
 * percentage, the stock over the limit, and the amount still missing. The values come from the
 * army cursor snapshot; the target only decides whether the brick applies. Unbind zeroes the gauge
 * and clears the missing-amount label.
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

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class NomadicUnitPreviewTooltipBrick : TooltipBrick
    {
        [SerializeField]
        private LinearGauge growthGauge = null;

        [SerializeField]
        private UILabel growthValue = null;

        [SerializeField]
        private UILabel growthMissingLabel = null;

        public override void Unbind()
        {
            this.growthGauge.MainValue = 0;
            this.growthMissingLabel.Text = string.Empty;
            base.Unbind();
        }

        protected override bool Bind(string message, object target, object context)
        {
            // The base result is ignored; only the preview provider check below can fail the bind.
            base.Bind(message, target, context);

            IUnitPreviewProvider unitPreviewProvider = target as IUnitPreviewProvider;
            if (unitPreviewProvider == null || !unitPreviewProvider.ShowUnitPreviewBrick)
            {
                return false;
            }

            ArmyCursorSnapshot.Data data = Snapshots.ArmyCursorSnapshot.PresentationData;

            this.growthGauge.MainValue = (float)data.GrowthStockFlooredInPercent;

            // The missing amount is limit minus stock, e.g. limit 50 and stock 32.5 give 17.5,
            // formatted with two-digit rounding.
            string missingValues = Utils.FormatUtils.FormatAmount(data.GrowthLimit - data.GrowthStock, true, Rounding.TwoDigits, false, 0, false);
            this.growthMissingLabel.Text = Utils.TextUtils.Localize("%ArmyScreenFoodGaugeDescription", missingValues, false);

            // The stock is colored with the gauge's bar color; the limit is left uncolored.
            this.growthValue.Text = $"[FoodColored] {Utils.TextUtils.ColorizeText(Utils.FormatUtils.FormatAmount(data.GrowthStock, true, Rounding.Zero, false, 0, false), this.growthGauge.MainBarColor)}/{Utils.FormatUtils.FormatAmount(data.GrowthLimit, true, Rounding.Zero, false, 0, false)}";

            return true;
        }
    }
}
