/*
 * Shows one reward type as an icon, an amount and a tooltip, all built from that type's UI mapper.
 */
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.UI.Helpers;

namespace Cyrotor.Mercury.UI
{
    public class BattleSpoilItem : Cyrotor.UI.UIComponent
    {
        [SerializeField]
        private UIImage picto;
        [SerializeField]
        private UILabel label;
        [SerializeField]
        private global::Cyrotor.UI.Interactables.UITooltip tooltip;
        private Mercury.UI.Tooltips.TitleAndDescription tooltipTarget = new Mercury.UI.Tooltips.TitleAndDescription();

        /// <summary>
        /// Without a mapper, the icon is UITexture.None in white, the title is the enum name and
        /// the description is an error text. The same tooltip target instance is reused across
        /// binds and cleared on Unbind.
        /// </summary>
        public void Bind(MilitaryRewardType rewardType)
        {
            var mapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(rewardType);
            picto.Texture = mapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
            picto.Color = mapper?.Color ?? Color.white;
            tooltipTarget.Title = mapper?.Title ?? rewardType.ToString();
            tooltipTarget.Description = mapper?.Description ?? Utils.TextUtils.ErrorText("Missing UIMapper");
            tooltip.Bind(tooltipTarget);
        }

        public void Unbind()
        {
            tooltip.Unbind();
            tooltipTarget.Clear();
        }

        public void Refresh(global::Cyrotor.FixedPoint value)
        {
            label.Text = Utils.FormatUtils.FormatAmount(value);
        }
    }
}
