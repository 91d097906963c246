/*
 * Hosts the presentation camera sequence controller's own debug GUI inside a floating window, or
 * shows a notice when that controller is null.
 */
using Cyrotor.Framework.Overlay;
using Cyrotor.Mercury.Presentation;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
    public class FloatingWindow_CameraSequence : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
    {
        protected override void OnDrawWindowClientArea(int instanceId)
        {
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;

            GUILayout.BeginVertical(FloatingWindowManager.Styles.FloatingWindowClientArea, GUILayout.ExpandWidth(true));
            if (Presentation.Presentation.PresentationCameraSequenceController != null)
            {
                // The controller's OnDraw draws inside this window's vertical group.
                Presentation.Presentation.PresentationCameraSequenceController.OnDraw();
            }
            else
            {
                GUILayout.Label("PresentationCameraSequenceController is null.");
            }
            GUILayout.EndVertical();
        }
    }
}
