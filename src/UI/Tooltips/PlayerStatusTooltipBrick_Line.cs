/*
 * One row of the player status tooltip: the empire's icon and color, its avatar name, and its
 * multiplayer status label with an optional picto. Refresh stores the empire index and makes the
 * row visible, while Clear only hides it. Rows compare by the stored empire index, which lets the
 * parent sort them.
 */
using System;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using UnityEngine;

namespace Cyrotor.Mercury.UI.Tooltips
{
    public class PlayerStatusTooltipBrick_Line : UIComponent, IComparable
    {
        [SerializeField]
        private UIAbstractImage playerIcon = null;

        [SerializeField]
        private UILabel playerNameLabel = null;

        [SerializeField]
        private UILabel playerStatusLabel = null;

        [SerializeField]
        private UIAbstractImage playerStatusPicto = null;

        /// <summary>
        /// Stays -1 until the first Refresh; CompareTo orders rows by this value.
        /// </summary>
        private int empireIndex = -1;

        public void Refresh(int empireIndex)
        {
            this.empireIndex = empireIndex;

            this.playerIcon.Texture = Utils.GameUtils.GetEmpireIcon(this.empireIndex);
            this.playerIcon.Color = Utils.GameUtils.GetEmpireColor(this.empireIndex, EmpireColor.Dark);

            this.playerNameLabel.Text = Utils.GameUtils.GetMajorEmpireAvatarName(this.empireIndex, EmpireColor.Dark);

            UIPlayerStatus uiStatus = PresentationUtils.Multiplayer.GetUIPlayerStatus(this.empireIndex);

            var uiMapper = Utils.DataUtils.EnumUIMappers.GetEnumUIMapper(uiStatus);
            this.playerStatusLabel.Text = uiMapper?.Title ?? Utils.TextUtils.ErrorText("Missing UIMapper");
            // The picto component is disabled for statuses without an image. With a missing
            // mapper, the picto falls back to a white texture and white color.
            bool renderPicto = PresentationUtils.Multiplayer.PlayerStatusShouldHaveImage(uiStatus);
            this.playerStatusPicto.enabled = renderPicto;
            if (renderPicto)
            {
                this.playerStatusPicto.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.White;
                this.playerStatusPicto.Color = uiMapper != null ? uiMapper.Color : Color.white;
            }

            this.UITransform.VisibleSelf = true;
        }

        public void Clear()
        {
            this.UITransform.VisibleSelf = false;
        }

        int IComparable.CompareTo(object other)
        {
            // other must be a PlayerStatusTooltipBrick_Line; any other type, or null, throws.
            return this.empireIndex.CompareTo(((PlayerStatusTooltipBrick_Line)other).empireIndex);
        }
    }
}
