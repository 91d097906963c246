/* FloatingWindow_NetworkDebugger.cs */


using UnityEngine;
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Graphics;
using Cyrotor.Graphics.Text;
using Cyrotor.Graphics.Themes;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.Mercury.Presentation;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.Simulation;

/// <summary>
/// Debugger window that only shows a notice; its client area holds a fixed message about the
/// missing define symbol.
/// </summary>
public class FloatingWindow_NetworkDebugger : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
	#region Protected properties
	protected IRuntimeService RuntimeService { get; private set; }
	#endregion

	#region Protected methods
	protected override void OnBecomeInvisible()
	{
		// Forwards to the base class with no added behaviour.
		base.OnBecomeInvisible();
	}

	protected override void OnBecomeVisible()
	{
		base.OnBecomeVisible();
	}

	protected override void OnDrawWindowClientArea(int instanceId)
	{
		// Resets tint and background colour so colours left by earlier GUI code do not carry into
		// this window.
		GUI.color = Color.white;
		GUI.backgroundColor = Color.white;

		// Every BeginVertical needs the matching EndVertical below, or the immediate-mode layout
		// groups become unbalanced.
		GUILayout.BeginVertical("Widget.ClientArea", GUILayout.ExpandWidth(expand:true));

		GUILayout.Label("The debugger is disabled.\nPlease add the define symbol 'ENABLE_NETWORK_DEBUGGER' to enable the debugger.");

		GUILayout.EndVertical();
	}
	#endregion
}
