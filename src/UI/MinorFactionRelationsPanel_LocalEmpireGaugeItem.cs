/*
 * Gauge row for the local empire. After the base refresh it shows the patronage stock, adding the
 * per-turn net when that capped net is not zero. It also shows the one-based rank and the empire's
 * icon and colour.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class MinorFactionRelationsPanel_LocalEmpireGaugeItem : MinorFactionRelationsPanel_AbstractGaugeItem
  {
    [Header("Local Empire specific")]
    [SerializeField]
    private UIImage picto;
    [SerializeField]
    private UILabel valueLabel;
    [SerializeField]
    private UILabel rankLabel;

    public override void Refresh(ref PatronageRelationWithMajor relation, int rank)
    {
      base.Refresh(ref relation, rank);
      // The net is capped by the room left under MaxValue. For example, stock 90, max 100 and net
      // 15 give 10, and a full gauge gives 0, so no per-turn part is shown.
      FixedPoint fixedPoint = FixedPoint.Min(relation.PatronageNet, this.MaxValue - relation.PatronageStock);
      string amount = FormatUtils.FormatAmount(relation.PatronageStock);
      // The shared builder is cleared before the localized text is written into it.
      GameUtils.StringBuilder.Clear();
      if (fixedPoint != FixedPoint.Zero)
        global::Cyrotor.Mercury.UI.Utils.TextUtils.StartLocalize("%MinorFactionScreenPatronageStockNet", (byte) 2).AddParam(amount, false).AddParam(FormatUtils.FormatAmount(fixedPoint, false, default(Cyrotor.Mercury.UI.Helpers.Rounding), true), false).Translate(GameUtils.StringBuilder, "{0} ({1}/[Turn])");
      else
        global::Cyrotor.Mercury.UI.Utils.TextUtils.StartLocalize("%MinorFactionScreenPatronageStock", (byte) 1).AddParam(amount, false).Translate(GameUtils.StringBuilder, "{0}");
      this.valueLabel.Text = GameUtils.StringBuilder.ToString();
      // Rank arrives zero-based, so rank 0 is shown as first.
      this.rankLabel.Text = FormatUtils.FormatRank(rank + 1);
      this.picto.Texture = GameUtils.GetEmpireIcon(this.empireIndex);
      this.picto.Color = GameUtils.GetEmpireColor(this.empireIndex);
    }
  }
}
