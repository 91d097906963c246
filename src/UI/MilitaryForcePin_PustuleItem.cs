/*
 * Shows one enum value as an icon with a tooltip. Bind looks up the value's UI mapper and copies
 * its picto image, colour and description; when no mapper exists it shows no texture, white colour
 * and an error message that names the value. Unbind releases the tooltip.
 */
using System;
using Cyrotor.Mercury.Interop; 
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.UI.Helpers;

using Cyrotor.UI;
using Cyrotor.UI.Windows;

using Cyrotor.UI.Renderers;
using Cyrotor.UI.Interactables;
using UnityEngine;
using Cyrotor.UI.Animations;

namespace Cyrotor.Mercury.UI
{
    public class MilitaryForcePin_PustuleItem : UIShowable
    {
        [SerializeField]
        private UIAbstractImage image;

        [SerializeField]
        private UITooltip tooltip;

        public void Bind(Enum value)
        {
            var armyActionUiMapper = Cyrotor.Mercury.UI.Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(value);
            if (armyActionUiMapper != null)
            {
                this.image.Texture = armyActionUiMapper.GetImage(Cyrotor.Mercury.UI.Helpers.DataUtils.ImageSize.Picto);
                this.image.Color = armyActionUiMapper.Color;
                this.tooltip.Message = armyActionUiMapper.Description;
            }
            else
            {
                // Fallback for a value with no mapper, so a missing mapping shows up visibly in
                // the tooltip.
                this.image.Texture = UITexture.None;
                this.image.Color = Color.white;
                this.tooltip.Message = Cyrotor.Mercury.UI.Utils.TextUtils.ErrorText($"Missing UIMapper '{value}'");
            }
        }
        
        /// <summary>
        /// Only the tooltip is unbound; the image keeps its last texture and colour.
        /// </summary>
        public void Unbind()
        {
            this.tooltip.Unbind(true);
        }
    }
}
