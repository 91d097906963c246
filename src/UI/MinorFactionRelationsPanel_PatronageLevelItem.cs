/*
 * One segment of a patronage level gauge. Bind sizes the segment by its level's range, rounds the
 * outer corners of the first and last segments, labels the upper threshold and binds a tooltip.
 * Refresh then toggles the locked style and gives the tooltip the current patron ranking and
 * relations. Unbind hides the segment and clears its tags and tooltip, so the item can be bound
 * again to another level.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class MinorFactionRelationsPanel_PatronageLevelItem : UIComponent
  {
    [SerializeField]
    private float backgroundCornerRadius = 4f;
    [SerializeField]
    private UISquircleImage background;
    [SerializeField]
    private UILabel thresholdLabel;
    [SerializeField]
    private UIAbstractImage lockPicto;
    [SerializeField]
    private UITooltip tooltip;
    [SerializeField]
    private StyleAdditionalTagListeners styleTagsListeners;
    /// <summary>
    /// Bound to the tooltip in Bind and cleared in Unbind; Refresh updates only its patron data.
    /// </summary>
    [NonSerialized]
    private MinorFactionPatronageLevelTooltipTarget tooltipTarget = new MinorFactionPatronageLevelTooltipTarget();

    public void Bind(
      ref MinorPatronageGaugeLevel level,
      FixedPoint levelUpperThreshold,
      FixedPoint maximumValue)
    {
      FixedPoint gaugePointToUnlock = level.GaugePointToUnlock;
      // The layout weight is the level's span. For example, unlock at 20 and upper threshold 50
      // give 30, so each segment's width follows its range.
      this.UITransform.ResizeWeight = FixedPoint.RoundToInt(levelUpperThreshold - gaugePointToUnlock);
      // A level that unlocks at zero is the first segment, and one whose upper threshold equals
      // the maximum is the last.
      this.UpdateBackgroundCorners(gaugePointToUnlock == FixedPoint.Zero, levelUpperThreshold == maximumValue);
      this.thresholdLabel.Text = levelUpperThreshold.Format();
      this.BindTooltip(ref level);
      this.UITransform.VisibleSelf = true;
    }

    public void Unbind()
    {
      this.UITransform.VisibleSelf = false;
      this.styleTagsListeners.ClearTags(true, false);
      this.UnbindTooltip();
    }

    public void Refresh(
      bool isLocked,
      int localEmpireIndex,
      MinorPatronageSnapshot.Data patronageData)
    {
      this.lockPicto.UITransform.VisibleSelf = isLocked;
      // Tags are cleared and rebuilt on each refresh, so a level that became unlocked drops the
      // Locked style before ApplyTags runs.
      this.styleTagsListeners.ClearTags(false, false);
      if (isLocked)
        this.styleTagsListeners.AddTag(StyleAdditionalTagsIdentifiers.Locked, false, false);
      this.styleTagsListeners.ApplyTags(false);
      this.RefreshTooltip(localEmpireIndex, patronageData);
    }

    protected override void Load()
    {
      base.Load();
      this.styleTagsListeners.Reload();
    }

    protected override void Unload()
    {
      this.styleTagsListeners.Unload();
      base.Unload();
    }

    private void BindTooltip(ref MinorPatronageGaugeLevel level)
    {
      UIMapper uiMapper = global::Cyrotor.Mercury.UI.Utils.DataUtils.GetUIMapper(level.Descriptor.ElementName);
      // A missing mapper falls back to the element name in error style.
      this.tooltipTarget.Title = uiMapper?.Title ?? global::Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText(level.Descriptor.ElementName.ToString());
      this.tooltipTarget.MinorPatronageGaugeLevel = level;
      this.tooltip.Bind(global::Cyrotor.Mercury.UI.Helpers.TooltipUtils.MinorFactionRelationLevel, (object) this.tooltipTarget);
    }

    private void UnbindTooltip()
    {
      this.tooltipTarget.Clear();
      this.tooltip.Unbind(true);
    }

    private void RefreshTooltip(
      int localEmpireIndex,
      MinorPatronageSnapshot.Data patronageData)
    {
      this.tooltipTarget.RankedMajorEmpirePatrons = patronageData.RankedMajorEmpirePatron;
      this.tooltipTarget.PatronageRelationWithMajors = patronageData.RelationWithMajors;
    }

    /// <summary>
    /// Only outer edges are rounded: the left corners for the first segment, the right for the
    /// last. A single segment covering the whole gauge gets all four.
    /// </summary>
    private void UpdateBackgroundCorners(bool isFirst, bool isLast)
    {
      this.background.TopLeftRadius = isFirst ? this.backgroundCornerRadius : 0.0f;
      this.background.BottomLeftRadius = isFirst ? this.backgroundCornerRadius : 0.0f;
      this.background.TopRightRadius = isLast ? this.backgroundCornerRadius : 0.0f;
      this.background.BottomRightRadius = isLast ? this.backgroundCornerRadius : 0.0f;
    }
  }
}
