/*
 * Shows one constructible category as a filter entry. Bind sets its picto, its color and its
 * tooltip from the category's UI mapper. Refresh shows the number of constructibles in parentheses
 * and lets the entry be clicked only when that number is above zero.
 */
using UnityEngine;

using Cyrotor;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.UI;
using Cyrotor.UI.Binding;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Tooltips;
using Cyrotor.UI.Interactables;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Graphics.Text;
using System.ComponentModel;
using Cyrotor.Mercury.Interop;
using DataUtils = Cyrotor.Mercury.UI.Helpers.DataUtils;

namespace Cyrotor.Mercury.UI
{
    public class ConstructibleCategoryFilterItem : UIComponent
    {
        [SerializeField] private UIAbstractImage constructibleFilterTypeImage;
        [SerializeField] private UILabel constructibleFilterTypeTitleLabel;
        [SerializeField] private UITooltip tooltip;
        
        public void Bind(ConstructibleCategory constructibleCategory)
        {
            UIMapper uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(constructibleCategory);
            UITexture uiTexture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;
            // The image is hidden when the texture is undefined or is the white fallback, so a
            // missing mapper or picto shows no image.
            this.constructibleFilterTypeImage.UITransform.VisibleSelf = uiTexture.IsDefined && uiTexture != UITexture.White;
            this.constructibleFilterTypeImage.Texture = uiTexture;

            if (uiMapper != null)
            {
                this.constructibleFilterTypeImage.Color = uiMapper.Color;
                this.constructibleFilterTypeTitleLabel.Color = uiMapper.Color;
            }
            else
            {
                // Without a mapper, the image and the title use the standard text color.
                Color color = Cyrotor.Mercury.UI.Helpers.TextUtils.GetColorFromString(Cyrotor.Mercury.UI.Helpers.TextUtils.StandardColorHexa);
                this.constructibleFilterTypeImage.Color = color;
                this.constructibleFilterTypeTitleLabel.Color = color;
            }
            this.tooltip.Message = uiMapper?.Description ?? string.Empty;
        }

        public void Unbind()
        {
            // Leaves the image and colors as they are; the next Bind overwrites them.
            this.constructibleFilterTypeTitleLabel.Text = string.Empty;
            this.tooltip.Message = string.Empty;
        }

        public void Refresh(int constructibleNumber)
        {
            this.constructibleFilterTypeTitleLabel.Text = "(" + Utils.FormatUtils.FormatAmount(constructibleNumber, false) + ")";
            // For example, 0 gives a non-interactive entry showing the formatted zero in
            // parentheses, while 3 gives "(3)" and can be clicked.
            UITransform.InteractiveSelf = constructibleNumber > 0;
        }
    }
}
