/*
 * Shows battle rules for the highlighted tile of a battle report: the terrain or fortification
 * special rule, entity and fortification health bars, the river rule, and a predicted damage range
 * for the unit under a battle unit cursor. Bind only checks the cursor and tile, then asks the
 * effect mapper service to evaluate that position. BindRequestedData fills the widgets when the
 * request completes and passes the request on to the base class. The two damage gauges are
 * positioned by setting their anchors to health ratios.
 */
using Cyrotor.Framework;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.EffectMapper;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using System;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
  public class BattleTerrainEffectTooltipBrick : 
    EffectBasedTooltipBrick<BattleWorldPositionAsyncOperation>
  {
    [SerializeField]
    private HorizontalTextSeparator terrainTypeHorizontalSeparator;
    [SerializeField]
    private UILabel terrainTypeBattleSpecialRuleLabel;
    [SerializeField]
    private HealthBar entityHealthBar;
    [SerializeField]
    private HealthBar fortificationHealthBar;
    [SerializeField]
    private UITransform maximumDamageGauge;
    [SerializeField]
    private UITransform minimumDamageGauge;
    [SerializeField]
    private UISquircleImage minimumDamageGaugeSquircle;
    [SerializeField]
    private UILabel damageRangeToFortificationLabel;
    [SerializeField]
    private HorizontalTextSeparator riverHorizontalSeparator;
    [SerializeField]
    private UILabel riverBattleSpecialRuleLabel;

    protected override bool Bind(string message, object target, object context)
    {
      base.Bind(message, target, context);
      WorldPosition highlightedPosition = Presentation.Presentation.PresentationCursorController.CurrentHighlightedPosition;
      // Each failed precondition returns false without issuing a request.
      if ((UnityEngine.Object) Presentation.Presentation.PresentationCursorController == (UnityEngine.Object) null || !Presentation.Presentation.PresentationCursorController.HasBeenStarted || !Presentation.Presentation.PresentationVisibilityController.IsTileExplored(highlightedPosition) || !(Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleReportCursor) || Presentation.Presentation.PresentationBattleReportController.GetBattleAt(highlightedPosition) == null)
        return false;
      IEffectMapperService service = Services.GetService<IEffectMapperService>();
      // Callbacks are attached before tracking. Returning true means the request was issued, not
      // that any label is filled yet.
      this.TrackAsyncOperation(service.GetBattleWorldPositionEvaluation(highlightedPosition).UponCompletion(new Action<RequestAsyncOperation>(this.OnAsyncOperationCompleted)).UponException(new Action<RequestAsyncOperation, Exception>(this.OnAsyncOperationFailed)));
      return true;
    }

    protected override bool BindRequestedData(BattleWorldPositionAsyncOperation request)
    {
      // Fortified tiles always use the fortified terrain mapper instead of the tile's own terrain
      // type.
      TerrainTypeUIMapper terrainTypeUiMapper = request.IsFortified ? Utils.DataUtils.UIMappers.TerrainType_Fortified : Utils.DataUtils.GetUIMapper<TerrainTypeUIMapper>(request.TerrainTypeDefinitionName);
      this.terrainTypeHorizontalSeparator.Text = terrainTypeUiMapper.BattleSpecialRuleTitle;
      this.terrainTypeBattleSpecialRuleLabel.Text = terrainTypeUiMapper.BattleSpecialRuleDescription;
      this.entityHealthBar.UITransform.VisibleSelf = request.HasHealthRatio;
      if (request.HasHealthRatio)
        this.entityHealthBar.Refresh(request.EntityHealthRatio, request.EntityHealthRegen);
      // The fortification bar is shown only for a fortified tile whose district is not destroyed,
      // and it is refreshed further down.
      this.fortificationHealthBar.UITransform.VisibleSelf = request.IsFortified && request.DistrictStatus != DistrictStatus.Destroyed;
      // The cursor is read again when the data arrives, so the prediction follows the cursor that
      // is current at completion.
      if (Presentation.Presentation.PresentationCursorController.CurrentCursor is BattleUnitCursor currentCursor && (UnityEngine.Object) currentCursor.BattleUnit != (UnityEngine.Object) null)
      {
        this.RefreshDamagePredictionGauge(currentCursor.BattleUnit);
      }
      else
      {
        this.HidePredictedDamage();
      }
      if (request.IsFortified)
        this.fortificationHealthBar.Refresh(request.FortificationHealthRatio, request.FortificationHealthRegen);
      // River texts are always assigned; only their visibility depends on IsRiver.
      this.riverHorizontalSeparator.UITransform.VisibleSelf = request.IsRiver;
      this.riverBattleSpecialRuleLabel.UITransform.VisibleSelf = request.IsRiver;
      this.riverHorizontalSeparator.Text = Utils.DataUtils.UIMappers.River.BattleSpecialRuleTitle;
      this.riverBattleSpecialRuleLabel.Text = Utils.DataUtils.UIMappers.River.BattleSpecialRuleDescription;
      return base.BindRequestedData(request);
    }

    private void RefreshDamagePredictionGauge(PresentationBattleUnit presentationBattleUnit)
    {
      // Units whose definition lacks the Capacity_Attack tag get no prediction.
      if (!presentationBattleUnit.Definition.TagAsAbilities[(int) Cyrotor.Mercury.Data.Simulation.GameEntityLocalizationTag.Capacity_Attack])
      {
        this.HidePredictedDamage();
      }
      else
      {
        BattleScreen window = WindowsUtils.GetWindow<BattleScreen>();
        DamageResult result = new DamageResult();
        // The battle screen fills result with the preview damage for this unit.
        window.FillPreviewResultFor((SimulationEntityGUID) presentationBattleUnit.SimulationEntityGuid, ref result);
        float healthRatio = presentationBattleUnit.GetHealthRatio();
        if (healthRatio < 0.0f)
          healthRatio = 0.0f;
        float minimumDamage = (float) result.Damage.MinimumDamage;
        float maximumDamage = (float) result.Damage.MaximumDamage;
        // Damage is divided by 100 to match the 0..1 health ratio. Example: ratio 0.8 with damage
        // 20 to 50 gives 0.6 after minimum and 0.3 after maximum damage, so the minimum gauge
        // spans 0.6 to 0.8 and the maximum gauge spans 0.3 to 0.6.
        float healthAfterMinimumDamage = healthRatio - minimumDamage / 100f;
        float healthAfterMaximumDamage = healthRatio - maximumDamage / 100f;
        // Zero minimum damage leaves both values equal and hides this gauge.
        this.minimumDamageGauge.VisibleSelf = healthAfterMinimumDamage < healthRatio;
        if (this.minimumDamageGauge.VisibleSelf)
        {
          this.minimumDamageGauge.RightAnchor = this.minimumDamageGauge.RightAnchor.SetPercent(healthRatio);
          this.minimumDamageGauge.LeftAnchor = this.minimumDamageGauge.LeftAnchor.SetPercent(healthAfterMinimumDamage);
        }
        this.maximumDamageGauge.VisibleSelf = healthAfterMaximumDamage < healthAfterMinimumDamage;
        if (this.maximumDamageGauge.VisibleSelf)
        {
          this.maximumDamageGauge.RightAnchor = this.maximumDamageGauge.RightAnchor.SetPercent(healthAfterMinimumDamage);
          this.maximumDamageGauge.LeftAnchor = this.maximumDamageGauge.LeftAnchor.SetPercent(healthAfterMaximumDamage);
        }
        bool destroyedByMinimumDamage = healthAfterMinimumDamage <= 0.0f;
        bool maximumGaugeHidden = !this.maximumDamageGauge.VisibleSelf;
        // With no maximum segment, the minimum gauge copies its right-corner radii to the left so
        // both ends are rounded; otherwise its left corners are squared where the maximum gauge
        // meets it.
        this.minimumDamageGaugeSquircle.TopLeftRadius = maximumGaugeHidden ? this.minimumDamageGaugeSquircle.TopRightRadius : 0.0f;
        this.minimumDamageGaugeSquircle.BottomLeftRadius = maximumGaugeHidden ? this.minimumDamageGaugeSquircle.BottomRightRadius : 0.0f;
        // The numeric range appears only when some damage is predicted and the minimum damage does
        // not bring health to zero or below.
        this.damageRangeToFortificationLabel.UITransform.VisibleSelf = (minimumDamage > 0.0f || maximumDamage > 0.0f) && !destroyedByMinimumDamage;
        if (!this.damageRangeToFortificationLabel.UITransform.VisibleSelf)
          return;
        this.damageRangeToFortificationLabel.Text = string.Format("{0}-{1} [Damage]", (object) minimumDamage, (object) maximumDamage);
      }
    }

    /// <summary>
    /// Hides both gauges and the damage label; the health bars are left as they are.
    /// </summary>
    private void HidePredictedDamage()
    {
      this.minimumDamageGauge.VisibleSelf = false;
      this.maximumDamageGauge.VisibleSelf = false;
      this.damageRangeToFortificationLabel.UITransform.VisibleSelf = false;
    }
  }
}
