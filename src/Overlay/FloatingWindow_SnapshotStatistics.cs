/*
 * Declares a floating overlay window whose client-area draw override is empty, so its client area
 * shows nothing.
 */
using System;
using UnityEngine;
using Cyrotor.Framework.Overlay;
using Cyrotor.Framework.Session;
using Cyrotor.Framework;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Mercury.Overlay
{
	public class FloatingWindow_SnapshotStatistics : FloatingWindow, IPopupWindowWithAdjustableWindowHeight
	{
		protected override void OnDrawWindowClientArea(Int32 instanceId)
		{

		}
	}
}
