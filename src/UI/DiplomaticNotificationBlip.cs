/*
 * Shows a small picto with a tooltip for the current diplomatic notification type and hides itself
 * when the type is None. Each Refresh compares the type with the one from the previous call. A
 * change hides the blip instantly before visibility is updated, so a new type restarts its visual
 * effect.
 */
using Cyrotor;
using Cyrotor.Extensions;
using Cyrotor.Graphics.Text;
using Cyrotor.Graphics.Text.Extensions;
using Cyrotor.Graphics.Text.Tags;
using Cyrotor.Graphics.UI.Mesh;
using Cyrotor.Mercury.Data.AI;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Simulation;
using Cyrotor.Mercury.Terrain;
using Cyrotor.Mercury.UI;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Steamworks;
using Cyrotor.UI;
using Cyrotor.UI.Event;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Mesh;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Text;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	using static Cyrotor.Mercury.UI.Utils;
    public class DiplomaticNotificationBlip : UIShowable
    {
        [SerializeField]
        private UIImage picto;

        /// <summary>
        /// Tooltip for the picto.
        /// Displays 'UIMapper.Description'.
        /// </summary>
        [SerializeField]
        private UITooltip tooltip;


        private DiplomaticNotificationType lastNotificationType;


        public void Refresh(DiplomaticNotificationType notificationType, bool instant = false)
        {
            // For None, the picto and tooltip keep their previous content, since the blip is being
            // hidden.
            if (notificationType != DiplomaticNotificationType.None) // 'Not Diplomatic Notifications'
            {
                UIMapper uiMapper = DataUtils.EnumUIMappers.GetEnumUIMapper(notificationType);

                // A missing mapper yields no texture and an error text in the tooltip rather than
                // an exception.
                this.picto.Texture = uiMapper?.GetImage(DataUtils.ImageSize.Picto) ?? UITexture.None;
                this.tooltip.Message = uiMapper?.Description ?? TextUtils.ErrorText($"Missing UIMapper 'DiplomaticNotificationType{notificationType.ToString()}'");
            }

            if (this.lastNotificationType != notificationType)
            {
                // Hide the blip if the DiplomaticNotification is changed.
                // This will reset the hide timers of the blip visual effect.
                this.Hide(true);
            }

            // Example: switching from one type to another hides instantly and then shows again,
            // while repeating the same type only calls UpdateVisibility, without the instant hide.
            this.UpdateVisibility(notificationType != DiplomaticNotificationType.None, instant);
            this.lastNotificationType = notificationType;
        }
    }
}
