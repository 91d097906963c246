/*
 * Floating overlay window that shows the presentation cursor controller's own inspector GUI inside
 * a client-area frame, or a notice while that static controller is null. The null check runs on
 * every draw, so a controller set later appears without reopening the window.
 */
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_PresentationCursor : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
        protected override void OnBecomeVisible()
        {
			base.OnBecomeVisible();
		}

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;
			GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(true));

			if (Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController != null)
			{
				Cyrotor.Mercury.Presentation.Presentation.PresentationCursorController.OnInspectorGUI();
			}
			else
			{
				GUILayout.Label("PresentationCursorController is null.");
			}

			GUILayout.EndVertical();
		}
    }
}
