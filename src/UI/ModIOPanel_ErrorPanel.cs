/*
 * Shows a mod.io request error's displayMessage with a close button. Show(error) first hides
 * instantly, sets the label, then shows with transition, so a new error replaces any visible one
 * and replays the show animation.
 */
using UnityEngine;
using Cyrotor;

using Cyrotor.UI;
using Cyrotor.UI.Renderers;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
	public class ModIOPanel_ErrorPanel : UIShowable
	{
		#region Data
		[SerializeField]
		private UILabel errorLabel;
		[SerializeField]
		private UIButton closeButton;

		#endregion

		#region UIComponent
		protected override void Load()
		{
			closeButton.LoadIfNecessary();

			base.Load();

			closeButton.LeftClick += this.CloseButton_LeftClick;
		}

		protected override void Unload()
		{
			closeButton.LeftClick -= this.CloseButton_LeftClick;

			base.Unload();
		}
		#endregion

		#region Settings
		public void Show(ModIO.WebRequestError error)
		{
			base.Hide(true);

			this.errorLabel.Text = error.displayMessage;

			base.Show(false);
		}
		#endregion

		#region Callbacks
		private void CloseButton_LeftClick(IUIButton source)
		{
			base.Hide(false);
		}
		#endregion
	}
}
