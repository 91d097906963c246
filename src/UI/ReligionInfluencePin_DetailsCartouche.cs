/*
 * Shows one row of faith details for one religion in the selected territory: its picto, faith
 * amount and holy-site count, with tooltips for each. Bind fixes the religion and territory and
 * sets up the tooltips, Refresh writes the current values, and Unbind hides the row and resets it.
 * Refresh reads the religion index stored by Bind, so Bind has to come first. The CompareTo method
 * orders rows so that higher faith comes first, then more holy sites, then the lower religion
 * index.
 */
using System;
using Cyrotor;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
  public class ReligionInfluencePin_DetailsCartouche : UIComponent, IComparable<ReligionInfluencePin_DetailsCartouche>
  {
    [SerializeField]
    private UIImage picto;
    [SerializeField]
    private UILabel faithLabel;
    [SerializeField]
    private Cyrotor.UI.Interactables.UITooltip faithTooltip;
    [SerializeField]
    private UILabel holySitesLabel;
    [SerializeField]
    private Cyrotor.UI.Interactables.UITooltip holySitesTooltip;
    /// <summary>
    /// One target object is reused across binds and given to the faith tooltip as its data,
    /// carrying title, description and both indices.
    /// </summary>
    private ReligionInfluencePin_DetailsCartouche.FaithTooltipTarget faithTooltipTarget = new ReligionInfluencePin_DetailsCartouche.FaithTooltipTarget();
    /// <summary>
    /// A value of -1 means unbound; the faith group compares these indices to decide whether a row
    /// has to be bound again.
    /// </summary>
    private int religionIndex = -1;
    private int territoryIndex = -1;
    private string religionName = string.Empty;
    /// <summary>
    /// The last values given to Refresh are kept only for sorting in CompareTo.
    /// </summary>
    private FixedPoint faithValue = (FixedPoint) 0;
    private int holySitesCount;

    public int ReligionIndex => this.religionIndex;

    public int TerritoryIndex => this.territoryIndex;

    public void Bind(int religionIndex, int selectedTerritoryIndex)
    {
      this.religionIndex = religionIndex;
      this.territoryIndex = selectedTerritoryIndex;
      this.religionName = Utils.GameUtils.Religion.LocalizeReligionName(religionIndex);
      // The holy-site tooltip depends only on the religion name, so it is set once here; the faith
      // description includes the value and is rebuilt in Refresh.
      this.holySitesTooltip.Message = Utils.TextUtils.Localize("%ReligionInfluencePinPanelDetailsCartoucheHolySiteDescription", (object) this.religionName);
      this.faithTooltipTarget.Title = "%ReligionInfluencePinPanelFaithProductionTitle";
      this.faithTooltipTarget.ReligionIndex = religionIndex;
      this.faithTooltipTarget.TerritoryIndex = selectedTerritoryIndex;
      this.faithTooltip.Bind(Helpers.TooltipUtils.Faith, (object) this.faithTooltipTarget, (object) this);
      this.UITransform.VisibleSelf = true;
    }

    public void Unbind()
    {
      this.UITransform.VisibleSelf = false;
      this.faithTooltip.Unbind(true);
      this.faithTooltipTarget.Clear();
      // Only the religion index is reset, but that is enough for the group's index check to bind
      // this row again on the next refresh.
      this.religionIndex = -1;
    }

    public void Refresh(FixedPoint faithValue, int holySiteCount)
    {
      this.picto.Texture = Utils.GameUtils.Religion.FindPicto(this.religionIndex);
      this.picto.Color = Utils.GameUtils.Religion.FindColor(this.religionIndex);
      this.faithLabel.Text = faithValue.Format();
      this.holySitesLabel.Text = holySiteCount.ToString();
      this.faithTooltipTarget.Description = Utils.TextUtils.Localize("%ReligionInfluencePinPanelDetailsCartoucheFaithDescription", (object) this.religionName, faithValue.Format(), false, true);
      this.faithValue = faithValue;
      this.holySitesCount = holySiteCount;
    }

    int IComparable<ReligionInfluencePin_DetailsCartouche>.CompareTo(
      ReligionInfluencePin_DetailsCartouche other)
    {
      // The faith and holy-site comparisons are negated so larger values sort first: faith 12
      // against 8 returns -1. When both match, religion 2 sorts before 5.
      int comparison = this.faithValue.CompareTo(other.faithValue);
      if (comparison != 0)
        return -comparison;
      comparison = this.holySitesCount.CompareTo(other.holySitesCount);
      if (comparison != 0)
        return -comparison;
      return this.ReligionIndex.CompareTo(other.ReligionIndex);
    }

    /// <summary>
    /// Tooltip code reads the indices through explicit interface members; Clear sets them back to
    /// -1 together with the base title and description.
    /// </summary>
    private class FaithTooltipTarget : TitleAndDescription, IReligionIndexProvider, ITerritoryIndexProvider
    {
      public int ReligionIndex = -1;
      public int TerritoryIndex = -1;

      int IReligionIndexProvider.ReligionIndex => this.ReligionIndex;

      int ITerritoryIndexProvider.TerritoryIndex => this.TerritoryIndex;

      public override void Clear()
      {
        base.Clear();
        this.ReligionIndex = -1;
        this.TerritoryIndex = -1;
      }
    }
  }
}
