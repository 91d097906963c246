/*
 * One selectable transport mode row in the trade panel. Bind sets its path type, icon and tooltip
 * from the enum UI mapper, and shows error text when there is no mapper. Refresh shows or hides
 * the row and sets its price from path info. Toggle switches are forwarded as SwitchOn with the
 * bound path type, which the selection panel uses to reselect and recompute the cost.
 */
using System;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class TradePanel_TransportModeItem : UIComponent
  {
    public event Action<TradeRoadPathTypes> SwitchOn;

    [SerializeField]
    private UILabel price;
    [SerializeField]
    private UIImage picto;
    [SerializeField]
    private UIToggle toggle;
    [SerializeField]
    private UITooltip tooltip;

    private TitleAndDescription tooltipTarget = new TitleAndDescription();
    /// <summary>
    /// Count marks an unbound item; Unbind sets it back.
    /// </summary>
    private TradeRoadPathTypes tradeRoadPathTypes = TradeRoadPathTypes.Count;

    public void Bind(TradeRoadPathTypes pathType)
    {
      tradeRoadPathTypes = pathType;

      UIMapper enumUIMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(pathType);
      picto.Texture = enumUIMapper?.GetImage(Helpers.DataUtils.ImageSize.Picto) ?? UITexture.None;
      tooltipTarget.Title = enumUIMapper?.Title ?? TextUtils.ErrorText(pathType.ToString());
      tooltipTarget.Description = enumUIMapper?.Description ?? TextUtils.ErrorText("Missing UIMapper");
      tooltipTarget.DebugInfo = pathType.ToString();

      tooltip.Bind(TooltipUtils.TitleAndDescription, tooltipTarget);
    }

    public void Unbind()
    {
      tradeRoadPathTypes = TradeRoadPathTypes.Count;
      tooltipTarget.Clear();
    }

    public bool Refresh(ref AvailableTradeRoadPathInfo pathInfo)
    {
      // Only InvalidRoadClass hides the row. Any other failure flag leaves it visible but not
      // interactive. The price is rewritten only for visible rows.
      bool isValid = (pathInfo.FailureFlags & TradeFailureFlags.InvalidRoadClass) == TradeFailureFlags.None;
      UITransform.VisibleSelf = isValid;
      UITransform.InteractiveSelf = pathInfo.FailureFlags == TradeFailureFlags.None;
      if (isValid)
      {
        price.Text = FormatUtils.FormatMoneyCost(pathInfo.PathCost, true, true, true, "");
      }
      return isValid;
    }

    public void SetState(bool value)
    {
      toggle.State = value;
    }

    protected override void Load()
    {
      toggle.LoadIfNecessary();

      base.Load();

      toggle.Switch += Toggle_Switch;
    }

    protected override void Unload()
    {
      toggle.Switch -= Toggle_Switch;

      base.Unload();
    }

    private void Toggle_Switch(IUIToggle toggle, bool value)
    {
      // Raised for every switch, whatever its value, and always with the bound path type.
      SwitchOn?.Invoke(tradeRoadPathTypes);
    }
  }
}
