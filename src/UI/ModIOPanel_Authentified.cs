/*
 * Panel shown once the user is signed in. Both buttons raise BackToModdingMenuRequested: true for
 * the browse button and false for the back button, so the owner decides whether to open the
 * browser. The owner can hide the browse button with SetBrowserButtonVisible.
 */
using System;

using UnityEngine;

using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{

	public class ModIOPanel_Authentified : UIShowable
	{
		public event Action<bool> BackToModdingMenuRequested;

		#region Data
		[SerializeField]
		private UIButton backToModMenu;
		[SerializeField]
		private UIButton browseModIOButton;
		#endregion

		#region Settings
		public void SetBrowserButtonVisible(bool value)
		{
			this.browseModIOButton.UITransform.VisibleSelf = value;
		}
		#endregion

		#region UIComponent
		protected override void Load()
		{
			backToModMenu.LoadIfNecessary();
			browseModIOButton.LoadIfNecessary();

			base.Load();

			backToModMenu.LeftClick += BackToModMenu_LeftClick;
			browseModIOButton.LeftClick += BrowseModIOButton_LeftClick;
		}

		protected override void Unload()
		{
			backToModMenu.LeftClick -= BackToModMenu_LeftClick;
			browseModIOButton.LeftClick -= BrowseModIOButton_LeftClick;

			base.Unload();
		}
		#endregion

		#region Callbacks
		private void BrowseModIOButton_LeftClick(IUIButton source)
		{
			BackToModdingMenuRequested?.Invoke(true);
		}
		
		private void BackToModMenu_LeftClick(IUIButton source)
		{
			BackToModdingMenuRequested?.Invoke(false);
		}
		#endregion
	}
}
