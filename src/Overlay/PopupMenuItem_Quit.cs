/*
 * Quits the application as soon as this menu entry's window becomes visible, after the base
 * visibility handling.
 */
using Cyrotor;
using Cyrotor.Framework;
using Cyrotor.Framework.Overlay;
using UnityEngine;

namespace Cyrotor.Mercury.Overlay
{
	public class PopupMenuItem_Quit : PopupWindow
	{
		protected override void OnBecomeVisible()
		{
			base.OnBecomeVisible();
			Cyrotor.Framework.Application.Quit();
		}
	}
}
