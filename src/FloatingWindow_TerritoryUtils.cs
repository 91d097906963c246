/* FloatingWindow_TerritoryUtils.cs */


using UnityEngine;
using Cyrotor;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;

/// <summary>
/// Floating window with an empty client area, so its body draws no controls.
/// </summary>
public class FloatingWindow_TerritoryUtils : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
{
	#region Protected properties
	protected IRuntimeService RuntimeService { get; private set; }
	#endregion

	#region Protected methods
	/// <summary>
	/// Empty override; nothing is laid out inside the window body.
	/// </summary>
	protected override void OnDrawWindowClientArea(int instanceId)
	{
	}

	#endregion
}
