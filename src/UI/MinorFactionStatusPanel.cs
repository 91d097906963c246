/*
 * Shows the faction type and lifetime status of the minor faction that owns the cursor settlement,
 * each as a label with a title-and-description tooltip. Tooltips are bound when showing begins,
 * then unbound and cleared when hiding ends. Refresh fills both tooltip targets in place from the
 * game snapshot's empire info for the settlement's empire. It does nothing when the settlement is
 * not owned by a minor faction.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class MinorFactionStatusPanel : UIPanel
  {
    [NonSerialized]
    private TitleAndDescription factionTypeTooltipTarget = new TitleAndDescription();
    [NonSerialized]
    private TitleAndDescription minorFactionLifetimeTooltipTarget = new TitleAndDescription();
    [SerializeField]
    private UILabel factionTypeLabel;
    [SerializeField]
    private UITooltip factionTypeTooltip;
    [SerializeField]
    private UILabel minorFactionLifetimeLabel;
    [SerializeField]
    private UITooltip minorFactionLifetimeTooltip;

    protected override void OnBeginShow(bool instant)
    {
      base.OnBeginShow(instant);
      this.BindTooltips();
    }

    protected override void OnEndHide(bool instant)
    {
      this.UnbindTooltips();
      base.OnEndHide(instant);
    }

    protected override void Refresh()
    {
      base.Refresh();
      if (!Snapshots.SettlementCursorSnapshot.PresentationData.IsOwnedByMinorFaction())
        return;
      // The entry is taken by reference from the snapshot's EmpireInfo array, indexed by the
      // cursor settlement's empire index.
      ref EmpireInfo local = ref Snapshots.GameSnapshot.PresentationData.EmpireInfo[(int) Snapshots.SettlementCursorSnapshot.PresentationData.EmpireIndex];
      this.RefreshFactionType(ref local);
      this.RefreshMinorFactionLifetime(ref local);
    }

    private void BindTooltips()
    {
      this.factionTypeTooltip.Bind(global::Cyrotor.Mercury.UI.Helpers.TooltipUtils.TitleAndDescription, (object) this.factionTypeTooltipTarget);
      this.minorFactionLifetimeTooltip.Bind(global::Cyrotor.Mercury.UI.Helpers.TooltipUtils.TitleAndDescription, (object) this.minorFactionLifetimeTooltipTarget);
    }

    /// <summary>
    /// Each tooltip is unbound before its target is cleared.
    /// </summary>
    private void UnbindTooltips()
    {
      this.factionTypeTooltip.Unbind(true);
      this.factionTypeTooltipTarget.Clear();
      this.minorFactionLifetimeTooltip.Unbind(true);
      this.minorFactionLifetimeTooltipTarget.Clear();
    }

    private void RefreshFactionType(ref EmpireInfo empireInfo)
    {
      FactionTypes factionType = global::Cyrotor.Mercury.UI.Utils.GameUtils.GetFactionDefinition((int) empireInfo.EmpireIndex).FactionType;
      // Auto is displayed as Generic, so the mapper lookup and the debug info both use Generic.
      if (factionType == FactionTypes.Auto)
        factionType = FactionTypes.Generic;
      UIMapper enumUiMapper = global::Cyrotor.Mercury.UI.Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((System.Enum) factionType);
      // The same text fills the label and the tooltip title. A missing mapper gives an
      // error-styled title and a description naming the unmapped value.
      string str = enumUiMapper?.Title ?? global::Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText("Missing UIMapper");
      this.factionTypeLabel.Text = str;
      this.factionTypeTooltipTarget.Title = str;
      this.factionTypeTooltipTarget.Description = enumUiMapper?.Description ?? global::Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText("Missing UIMapper for FactionTypes: '" + factionType.ToString() + "'");
      this.factionTypeTooltipTarget.DebugInfo = factionType.ToString();
    }

    private void RefreshMinorFactionLifetime(ref EmpireInfo empireInfo)
    {
      // Follows the faction type pattern, keyed by MinorFactionStatus, with no substitution of
      // values.
      UIMapper enumUiMapper = global::Cyrotor.Mercury.UI.Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((System.Enum) empireInfo.MinorFactionStatus);
      string str = enumUiMapper?.Title ?? global::Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText("Missing UIMapper");
      this.minorFactionLifetimeLabel.Text = str;
      this.minorFactionLifetimeTooltipTarget.Title = str;
      this.minorFactionLifetimeTooltipTarget.Description = enumUiMapper?.Description ?? global::Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText("Missing UIMapper for MinorFactionStatuses: '" + empireInfo.MinorFactionStatus.ToString() + "'");
      this.minorFactionLifetimeTooltipTarget.DebugInfo = empireInfo.MinorFactionStatus.ToString();
    }
  }
}
