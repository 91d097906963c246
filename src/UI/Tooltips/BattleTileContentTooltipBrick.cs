/*
 * Names the battle unit and the capture point on the highlighted tile of a battle report, each
 * labelled with the diplomatic attitude title returned for its empire, battle role and battle.
 * Bind requires a started battle report cursor over an explored tile that hosts a battle. It then
 * shows each label only when its content exists, and returns false when neither does.
 */
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
  public class BattleTileContentTooltipBrick : TooltipBrick
  {
    [SerializeField]
    private UILabel unitLabel;
    [SerializeField]
    private UILabel battleCapturePointLabel;

    protected override bool Bind(string message, object target, object context)
    {
      // The base result is ignored; the checks below decide.
      base.Bind(message, target, context);
      WorldPosition highlightedPosition = Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
      if ((UnityEngine.Object) Presentation.Presentation.PresentationCursorController == (UnityEngine.Object) null || !Presentation.Presentation.PresentationCursorController.HasBeenStarted || !Presentation.Presentation.PresentationVisibilityController.IsTileExplored(highlightedPosition) || !(Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor))
        return false;
      PresentationBattle battleAt = Presentation.Presentation.PresentationBattleReportController.GetBattleAt(highlightedPosition);
      if (battleAt == null)
        return false;
      PresentationBattleUnit unit;
      // A unit counts only if it stands on the tile and is also among the entities the cursor
      // hovers.
      bool hasUnit = battleAt.Arena.TryGetUnitAt(highlightedPosition, out unit) && Presentation.Presentation.PresentationCursorController.HoveredPresentationEntites.Contains((PresentationEntity) unit);
      BattleCapturePoint capturePoint;
      bool hasCapturePoint = battleAt.Arena.TryGetCapturePointAt(highlightedPosition, out capturePoint);
      if (!hasUnit && !hasCapturePoint)
        return false;
      bool isBound = false;
      this.unitLabel.UITransform.VisibleSelf = hasUnit;
      if (hasUnit)
      {
        // A missing attitude mapper yields error text rather than null.
        string text = PresentationUtils.MilitaryForce.GetBattleEntityDiplomaticAttitude(unit.EmpireIndex, unit.BattleGroupRole, battleAt)?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
        this.unitLabel.Text = Utils.TextUtils.Localize("%UIDiplomaticAttitudeUnitFormat", text, Utils.DataUtils.GetLocalizedTitle(unit.Definition.Name), false, false);
        isBound = true;
      }
      this.battleCapturePointLabel.UITransform.VisibleSelf = hasCapturePoint;
      if (hasCapturePoint)
      {
        string text = PresentationUtils.MilitaryForce.GetBattleEntityDiplomaticAttitude(capturePoint.OwnerEmpireIndex, capturePoint.OwnerGroup, battleAt)?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
        // An empty attitude title switches to the capture point format that takes no attitude
        // parameter.
        this.battleCapturePointLabel.Text = !string.IsNullOrEmpty(text) ? Utils.TextUtils.StartLocalize("%UIDiplomaticAttitudeBattleCapturePointFormat").AddParam(text, false).Translate("Capture point (" + text + ")") : Utils.TextUtils.StartLocalize("%UIDiplomaticAttitudeBattleCapturePointNullFormat").Translate("Capture point");
        isBound = true;
      }
      return isBound;
    }
  }
}
