/*
 * Drives one action button that carries a cost. Bind maps the action type to an icon and tooltip
 * text, and formats the cost label. The label is shown as unaffordable when a resource failure is
 * present, and the button is enabled only when no failure flag is set. Load subscribes to the
 * inner button's click and binds the tooltip to one TooltipTarget, which later Bind calls update
 * in place; Unload reverses both. A click notifies the tutorial controller, disables the button
 * until the next Bind, then raises LeftClick.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Data.Simulation.Costs;
using Cyrotor.Mercury.Data.Tutorial;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class MinorFactionRelationsPanel_Button : UIComponent
  {
    /// <summary>
    /// This single instance is bound to the tooltip once, in Load. Bind mutates it in place instead
    /// of rebinding, and Unload clears it.
    /// </summary>
    [NonSerialized]
    private MinorFactionRelationsPanel_Button.TooltipTarget tooltipTarget = new MinorFactionRelationsPanel_Button.TooltipTarget();
    [SerializeField]
    private UILabel costLabel;
    [SerializeField]
    private UIButton button;
    [SerializeField]
    private UIAbstractImage icon;
    [SerializeField]
    private UITooltip tooltip;
    /// <summary>
    /// It starts as Unset, so a Bind with any real action reloads the icon and text. Unbind resets
    /// it so the next Bind reloads them again.
    /// </summary>
    [NonSerialized]
    private UIMinorFactionActionType minorFactionActionType = UIMinorFactionActionType.Unset;
    /// <summary>
    /// These failures mean the cost itself cannot be paid, and only they restyle the cost label.
    /// Any failure at all still disables the button.
    /// </summary>
    private static readonly FailureFlags ResourcesFailuresFilter = FailureFlags.NotEnoughResource | FailureFlags.CultureProductionPerTurnTooLow;

    public event System.Action LeftClick;

    public void Bind(
      UIMinorFactionActionType action,
      UIResourceType currency,
      FixedPoint cost,
      FailureFlags failures)
    {
      // Mapper lookups and tooltip text change only with the action, so repeated Binds for the
      // same action skip this block.
      if (action != this.minorFactionActionType)
      {
        this.minorFactionActionType = action;
        UIMapper enumUiMapper = global::Cyrotor.Mercury.UI.Utils.DataUtils.EnumUIMappers.GetEnumUIMapper((Enum) action);
        // A missing mapper gives no texture and error-styled title and description instead of
        // throwing.
        this.icon.Texture = enumUiMapper?.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
        this.tooltipTarget.Title = enumUiMapper?.Title ?? TextUtils.ErrorText("Missing UIMapper");
        this.tooltipTarget.Description = enumUiMapper?.Description ?? TextUtils.ErrorText("Missing UIMapper for UIMinorFactionActionType: '" + action.ToString() + "'");
        this.tooltipTarget.DebugInfo = action.ToString();
      }
      // Failures are rebuilt on every Bind because they embed the current cost. Both resource
      // failures receive the formatted cost as their parameter.
      this.tooltipTarget.Failures = FailureUtils.GenerateFailures<FailureFlags>(failures).AppendParam(FailureFlags.NotEnoughResource, FormatUtils.FormatCost(cost)).AppendParam(FailureFlags.CultureProductionPerTurnTooLow, FormatUtils.FormatCost(cost)).Translate();
      string text = FormatUtils.FormatCost(cost, currency);
      // For example, NotEnoughResource masks to non-None and the label is restyled. A failure
      // outside the filter leaves the label plain, but it still disables the button below.
      if ((failures & MinorFactionRelationsPanel_Button.ResourcesFailuresFilter) != FailureFlags.None)
        text = FormatUtils.FormatAsUnaffordable(text);
      this.costLabel.Text = text;
      // Only the cost that matches the currency is set, and the other is zeroed. For any other
      // currency neither is assigned, and CanAffordCultureCost is updated only in the culture
      // branch, so earlier values remain.
      if (currency == UIResourceType.Money)
      {
        this.tooltipTarget.MoneyInstantCost = cost;
        this.tooltipTarget.CultureInstantCost = FixedPoint.Zero;
      }
      else if (currency == UIResourceType.Culture)
      {
        this.tooltipTarget.MoneyInstantCost = FixedPoint.Zero;
        this.tooltipTarget.CultureInstantCost = cost;
        this.tooltipTarget.CanAffordCultureCost = (failures & FailureFlags.CultureProductionPerTurnTooLow) == FailureFlags.None;
      }
      // Tags are rebuilt only once the stamp is loaded. The availability tag is added only when
      // the button itself is interactive.
      if (this.button.Stamp.IsLoaded)
      {
        this.button.Stamp.ClearTags();
        if (this.button.UITransform.InteractiveSelf)
          this.button.Stamp.AddTag(TutorialTags.ButtonAvailableTag);
      }
      Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.ForceRefreshTutorialWindow();
      // Any failure flag, not only the resource ones, makes the component non-interactive.
      this.UITransform.InteractiveSelf = failures == FailureFlags.None;
    }

    /// <summary>
    /// Only the action is reset, so the next Bind reloads the mapper data. Costs and failures are
    /// overwritten by every Bind anyway.
    /// </summary>
    public void Unbind() => this.minorFactionActionType = UIMinorFactionActionType.Unset;

    protected override void Load()
    {
      // The children are loaded first so that their click event and tooltip binding can be wired
      // right after base.Load.
      this.button.LoadIfNecessary();
      this.tooltip.LoadIfNecessary();
      base.Load();
      this.button.LeftClick += new System.Action<IUIButton>(this.Button_LeftClick);
      this.tooltip.Bind(TooltipUtils.ActionControlsWithCosts, (object) this.tooltipTarget);
    }

    protected override void Unload()
    {
      this.tooltipTarget.Clear();
      this.tooltip.Unbind(true);
      this.button.LeftClick -= new System.Action<IUIButton>(this.Button_LeftClick);
      base.Unload();
    }

    /// <summary>
    /// The button disables itself at once, so no second click fires before the next Bind re-enables
    /// it. The event is copied to a local before the null check.
    /// </summary>
    private void Button_LeftClick(IUIButton button)
    {
      Cyrotor.Mercury.Presentation.Presentation.PresentationTutorialController.OnUIComponentInteraction(ref this.Stamp);
      this.UITransform.InteractiveSelf = false;
      System.Action leftClick = this.LeftClick;
      if (leftClick == null)
        return;
      leftClick();
    }

    /// <summary>
    /// Data object handed to the tooltip. This button sets only the money and culture costs and
    /// CanAffordCultureCost; the production and population members are not set here.
    /// </summary>
    public class TooltipTarget : 
      global::Cyrotor.Mercury.UI.Tooltips.TitleAndDescription,
      global::Cyrotor.Mercury.UI.Tooltips.ICostProvider,
      global::Cyrotor.Mercury.UI.Tooltips.IMoneyCostProvider,
      global::Cyrotor.Mercury.UI.Tooltips.IProductionCostProvider,
      global::Cyrotor.Mercury.UI.Tooltips.IPopulationCostProvider,
      global::Cyrotor.Mercury.UI.Tooltips.ICultureCostProvider
    {
      public ProductionCostType ProductionCostType { get; set; }

      public FixedPoint ProductionCost { get; set; }

      public FixedPoint MoneyInstantCost { get; set; }

      public FixedPoint CultureInstantCost { get; set; }

      public bool CanAffordCultureCost { get; set; }

      public FixedPoint PopulationInstantCost { get; set; }

      public bool CanAffordPopulationCost { get; set; }
    }
  }
}
