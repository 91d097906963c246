/*
 * Offers a choice between email and Steam sign-in and raises MethodChosen with the matching mod.io
 * provider. The Steam button is visible only when the running platform is Steam. Both buttons are
 * interactive only while the panel is shown and no ModIOUtility request is pending. The panel
 * listens to ModIOUtility.ServerStatusChanged from begin-show to begin-hide and re-evaluates the
 * buttons on each status change.
 */
using System;

using UnityEngine;

using Cyrotor;
using Cyrotor.UI;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Interactables;

namespace Cyrotor.Mercury.UI
{
	public class ModIOPanel_AuthentificationMethod : UIShowable
	{
		#region Data
		[SerializeField]
		private UIButton connectWithEmailButton;
		[SerializeField]
		private UIButton connectWithSteamButton;
		#endregion

		#region Events
		public event Action<ModIO.ExternalAuthenticationProvider> MethodChosen;
		#endregion

		#region UIComponent
		/// <summary>
		/// Child buttons are loaded before base.Load, and click handlers are attached after it.
		/// Unload mirrors this by detaching handlers before base.Unload.
		/// </summary>
		protected override void Load()
		{
			connectWithEmailButton.LoadIfNecessary();
			connectWithSteamButton.LoadIfNecessary();

			base.Load();

			connectWithEmailButton.LeftClick += ConnectWithEmailButton_LeftClick;
			connectWithSteamButton.LeftClick += ConnectWithSteamButton_LeftClick;
			connectWithSteamButton.UITransform.VisibleSelf = Cyrotor.Framework.Application.DigitalPlatform == Cyrotor.Framework.DigitalDistribution.DigitalPlatform.STEAM;
		}

		protected override void Unload()
		{
			connectWithEmailButton.LeftClick -= ConnectWithEmailButton_LeftClick;
			connectWithSteamButton.LeftClick -= ConnectWithSteamButton_LeftClick;

			base.Unload();
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			ModIOUtility.ServerStatusChanged += ModIOUtility_ServerStatusChanged;

			RefreshButtonsState();
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);

			ModIOUtility.ServerStatusChanged -= ModIOUtility_ServerStatusChanged;

			RefreshButtonsState();
		}
		#endregion

		#region Settings
		private void RefreshButtonsState()
		{
			// Only the Request status blocks the buttons. None, Success and Failure all allow a
			// click, as long as the panel is shown.
			bool canBeInteractive = this.Shown && ModIOUtility.ServerStatusType != ModIOUtility.ServerStatusTypes.Request;
			connectWithEmailButton.UITransform.InteractiveSelf = canBeInteractive;
			connectWithSteamButton.UITransform.InteractiveSelf = canBeInteractive;
		}
		#endregion

		#region Callbacks
		private void ModIOUtility_ServerStatusChanged(ModIOUtility.ServerStatusTypes status)
		{
			RefreshButtonsState();
		}

		private void ConnectWithEmailButton_LeftClick(IUIButton source)
		{
			this.MethodChosen?.Invoke(ModIO.ExternalAuthenticationProvider.email);
		}

		private void ConnectWithSteamButton_LeftClick(IUIButton source)
		{
			this.MethodChosen?.Invoke(ModIO.ExternalAuthenticationProvider.steam);
		}
		#endregion
	}
}
