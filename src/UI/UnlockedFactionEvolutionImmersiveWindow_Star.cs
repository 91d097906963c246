/*
 * Makes a header star run its effect while shown: the effect starts when showing begins and stops
 * when hiding begins.
 */
using Cyrotor.Mercury.UI.UIFx;
using Cyrotor.UI.Windows;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class UnlockedFactionEvolutionImmersiveWindow_Star : UIShowable
	{
		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);
			this.fx.StartUIFx();
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			this.fx.StopUIFx();
		}

		[SerializeField]
		private UIFxRenderer fx;
	}
}
