/*
 * Touch controls page with the reset button hidden, listing five gesture rows as captioned images.
 * The rows are added on every show. AddCaptionedImage reuses the item already registered under
 * each name, so repeated shows rebind the same rows rather than duplicating them.
 */
using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Interactables;
using Cyrotor.UI.Navigation;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.Mercury.UI.Helpers;

using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TouchSettingsGroup : ControlsSettingsGroup
	{
		/// <summary>
		/// These names are the dictionary keys that let each show find its existing rows.
		/// </summary>
		private StaticString tap = new StaticString("Tap");
		private StaticString twoFingerTap = new StaticString("TwoFingerTap");
		private StaticString hold = new StaticString("Hold");
		private StaticString threeFingerTap = new StaticString("ThreeFingerTap");
		private StaticString drag = new StaticString("Drag");

		protected override void OnBeginShow(bool instant)
		{ 
			base.OnBeginShow(instant);

			this.resetToDefaultButton.UITransform.VisibleSelf = false;

			this.AddCaptionedImage(this.tap);
			this.AddCaptionedImage(this.twoFingerTap);
			this.AddCaptionedImage(this.hold);
			this.AddCaptionedImage(this.threeFingerTap);
			this.AddCaptionedImage(this.drag);
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
		}
	}
}
