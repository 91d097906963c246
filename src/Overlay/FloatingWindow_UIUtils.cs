/*
 * Adds a button under the base UI settings that writes false to the avatar-customized and
 * state-share-tutorial-acknowledged registry flags, restoring their first-launch values.
 */
using Cyrotor.Framework;
using static Cyrotor.Framework.Application;
using Cyrotor.Framework.Options;
using Cyrotor.Framework.Overlay;
using Cyrotor.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_UIUtils : UISettingsOverlayWindow, IPopupWindowWithAdjustableWindowHeight
	{
		protected override void OnDrawWindowClientArea(int instanceId)
		{
			base.OnDrawWindowClientArea(instanceId);
			using (new GUILayout.VerticalScope("Widget.ClientArea", new GUILayoutOption[] { GUILayout.ExpandWidth(true) }))
			{
				if(GUILayout.Button("Clear first launch registry"))
                {
					// Both flags are written only in the frame the button reports a click.
					Cyrotor.Framework.Application.Registry.SetValue<bool>(Registers.AvatarCustomizedOnce, false);
					Cyrotor.Framework.Application.Registry.SetValue<bool>(Registers.StadiaStateShareTutorialAcknowledged, false);
                }
			}
		}
	}
}
