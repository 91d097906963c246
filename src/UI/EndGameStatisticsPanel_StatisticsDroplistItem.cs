/*
 * Fills one statistic-type droplist entry from that type's UI mapper, setting the label, the picto
 * texture and colour, and the tooltip message when a tooltip is wired.
 */
using UnityEngine;

using Cyrotor;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Renderers;

using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;
using TextUtils = Cyrotor.Mercury.UI.Helpers.TextUtils;
using Utils = Cyrotor.Mercury.UI.Helpers.UIUtils;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
  public class EndGameStatisticsPanel_StatisticsDroplistItem : UIComponent
  {
    [SerializeField]
    private UILabel label;

    [SerializeField]
    private UIImage picto;

    [SerializeField]
    private UITooltip tooltip;

    public void Refresh(EndGameStatisticType type)
    {
      var mapper = DataUtils.EnumUIMappers.GetEnumUIMapper(type);
      if (mapper != null)
      {
        this.label.Text = mapper.Title;
        this.picto.Texture = mapper.GetImage(DataUtils.ImageSize.Picto);
        this.picto.Color = mapper.Color;

        if (tooltip != null)
        {
          this.tooltip.Message = mapper.Description;
        }
      }
      else
      {
        // Without a mapper, the type name is shown as error text and the picto is left untouched,
        // so it can still show an image from an earlier Refresh.
        this.label.Text = TextUtils.ErrorText(type.ToString());
        if (tooltip != null)
        {
          this.tooltip.Message = TextUtils.ErrorText("Missing UIMapper");
        }
      }
    }
  }
}
