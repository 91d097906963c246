/*
 * Lets the player connect to or disconnect from the extension service with a pin. The pin is
 * captured when the text field is validated or loses focus. Validation also starts the connection,
 * and the connect button starts it with the last captured pin. StartConnection makes the menu
 * non-interactive and sets isConnecting, and SpecificUpdate polls the service until its pending
 * request ends, then clears the flag and calls Dirtyfy. Refresh then shows either the connection
 * group, with any failure text, or the disconnection group.
 */
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.UI
{
	public class TwitchExtensionMenu : CommunityMenu
	{
		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton learnMoreButton;

		[SerializeField]
		private Cyrotor.UI.UITransform connectionGroup;

		[SerializeField]
		private Cyrotor.UI.Interactables.UITextField pinTextField;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton connectButton;

		[SerializeField]
		private Cyrotor.UI.Renderers.UILabel failureLabel;

		[SerializeField]
		private Cyrotor.UI.UITransform disconnectionGroup;

		[SerializeField]
		private Cyrotor.UI.Interactables.UIButton disconnectButton;

		private Cyrotor.Mercury.TwitchExtension.ITwitchExtensionService twitchExtensionService;

		/// <summary>
		/// True from StartConnection until SpecificUpdate sees no pending request; Refresh keeps
		/// the menu non-interactive in the meantime.
		/// </summary>
		private bool isConnecting;

		/// <summary>
		/// Null until the field is validated or loses focus; the connect button sends whatever
		/// value is held here.
		/// </summary>
		private string pin;

		internal override IEnumerator PostLoad()
		{
			yield return base.PostLoad();
			yield return Cyrotor.Framework.Services.DoWaitForBindService<Cyrotor.Mercury.TwitchExtension.ITwitchExtensionService>(delegate(Cyrotor.Mercury.TwitchExtension.ITwitchExtensionService service)
			{
				twitchExtensionService = service;
			});
			// The failure label starts hidden; Refresh shows it only when the service reports a
			// failure flag.
			failureLabel.UITransform.VisibleSelf = false;
		}

		internal override void PreUnload()
		{
			twitchExtensionService = null;
			base.PreUnload();
		}

		protected override void Load()
		{
			learnMoreButton.LoadIfNecessary();
			pinTextField.LoadIfNecessary();
			connectButton.LoadIfNecessary();
			disconnectButton.LoadIfNecessary();
			base.Load();
			pinTextField.TextValidation += PinTextField_TextValidation;
			pinTextField.FocusLoss += PinTextField_FocusLoss;
			connectButton.LeftClick += ConnectButton_LeftClick;
			disconnectButton.LeftClick += DisconnectButton_LeftClick;
		}

		protected override void Unload()
		{
			pinTextField.TextValidation -= PinTextField_TextValidation;
			pinTextField.FocusLoss -= PinTextField_FocusLoss;
			connectButton.LeftClick -= ConnectButton_LeftClick;
			disconnectButton.LeftClick -= DisconnectButton_LeftClick;
			base.Unload();
		}

		protected override void SpecificUpdate()
		{
			base.SpecificUpdate();
			// Checked on every update while connecting, so the menu refreshes once, on the first
			// update where the service has no request pending.
			if (isConnecting && !twitchExtensionService.PendingRequest)
			{
				isConnecting = false;
				Dirtyfy();
			}
		}

		protected override void Refresh()
		{
			base.Refresh();
			UITransform.InteractiveSelf = !isConnecting;
			connectionGroup.VisibleSelf = !twitchExtensionService.IsConnected;
			disconnectionGroup.VisibleSelf = twitchExtensionService.IsConnected;
			// Failure text is built only while the connection group is shown. The builder reached
			// through GameUtils is shared, so it is cleared before the failure text is written
			// into it.
			if (connectionGroup.VisibleSelf)
			{
				Cyrotor.Mercury.TwitchExtension.ConnexionFailureFlags connexionFailureFlag = twitchExtensionService.ConnexionFailureFlag;
				failureLabel.UITransform.VisibleSelf = connexionFailureFlag != Cyrotor.Mercury.TwitchExtension.ConnexionFailureFlags.None;
				if (failureLabel.UITransform.VisibleSelf)
				{
					Utils.GameUtils.StringBuilder.Clear();
					((Cyrotor.Mercury.UI.Helpers.IFailureWorker)Cyrotor.Mercury.UI.Helpers.FailureUtils.GenerateFailures(connexionFailureFlag)).Translate(Utils.GameUtils.StringBuilder, false);
					failureLabel.Text = Utils.GameUtils.StringBuilder.ToString();
				}
			}
		}

		private void StartConnection()
		{
			// The label and interactivity change at once rather than waiting for the next Refresh.
			failureLabel.UITransform.VisibleSelf = false;
			UITransform.InteractiveSelf = false;
			isConnecting = true;
			twitchExtensionService.Connect(pin);
		}

		private void Disconnect()
		{
			twitchExtensionService.Disconnect();
		}

		private void PinTextField_TextValidation(Cyrotor.UI.Interactables.IUITextField pinTextField, string pin)
		{
			this.pin = pin;
			StartConnection();
		}

		private void PinTextField_FocusLoss(Cyrotor.UI.Interactables.IUIControl pinTextField)
		{
			pin = this.pinTextField.Text;
		}

		private void ConnectButton_LeftClick(Cyrotor.UI.Interactables.IUIButton button)
		{
			StartConnection();
		}

		private void DisconnectButton_LeftClick(Cyrotor.UI.Interactables.IUIButton disconnectButton)
		{
			Disconnect();
			// Disconnecting does not set isConnecting, so the menu is marked dirty right away
			// instead of waiting for the polling in SpecificUpdate.
			Dirtyfy();
		}
	}
}
