/*
 * Draws a fixed notice in the client area saying the narrative event debugger is unavailable,
 * along with the symbol to check.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_NarrativeEventDebugger : FloatingWindow
	{
		private const float TitleHeight = 22f;

		protected override void OnDrawWindowClientArea(int instanceId)
		{
			GUI.color = Color.white;
			GUI.backgroundColor = Color.white;

			// The area starts TitleHeight (22 pixels) below the window's top and is 22 pixels
			// shorter, so it fills the rest of the window.
			GUILayout.BeginArea(new Rect(0f, TitleHeight, base.WindowPosition.width, base.WindowPosition.height - TitleHeight), GUIContent.none, "Widget.ClientArea");

			GUILayout.Label("The narrative event debugger is not available.");
			GUILayout.Label("Please check whether the symbol 'ENABLE_NARRATIVE_EVENT_DEBUGGER' has been defined in the target configuration.");

			GUILayout.EndArea();
		}
	}
}
