/*
 * Colours a lamp from the sandbox's network synchronization status, sets its tooltip and plays a
 * sound on a status change or on showing, and handles desynchronization prompts in a multiplayer
 * session. Showing subscribes to session chat, sandbox presentation updates and the lamp's button
 * click, and hiding removes those same handlers, so shows and hides must stay paired. When a full
 * synchronization failure is seen at turn begin, the host is asked to continue or resync, while a
 * client gets an informational box. The host's choice travels through chat, and a Continue message
 * hides the modal window on each peer showing this lamp.
 */
using UnityEngine;
using UIServiceAccessManager = Cyrotor.UI.UIServiceAccessManager;
using ChatEncoding = Cyrotor.Framework.Session.ChatEncoding;
using DesyncResolution = Cyrotor.Mercury.Session.ChatEncoding.DesyncResolution;
using Cyrotor.Framework;
using Cyrotor.Framework.Localization;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Data.Simulation;
using Cyrotor.Mercury.Interop;
using Cyrotor.UI.Windows;
using Cyrotor.UI.Renderers;
using Cyrotor.Mercury.UI.Helpers;
using Cyrotor.Mercury.Sandbox;
using Cyrotor.Mercury.Session;
using Cyrotor.Wwise.Audio;
using Cyrotor.UI.Scenes;
using Cyrotor.UI.Interactables;
using Cyrotor.Framework.Session.Chat;

namespace Cyrotor.Mercury.UI
{
	// A component that displays a lamp telling if the local sandbox has finished synchronizing the network state of the sandbox or not.
	public class EndTurnWindow_SyncLight : UIShowable
	{
		// Configurable parameters
		[SerializeField]
		private Color noErrorColor = new Color(0.20784314f, 0.24313726f, 1.0f);
		[SerializeField]
		private Color errorColor = new Color(0.992156863f, 0.047058824f, 0.121568627f);
		[SerializeField]
		private Color unknownColor = new Color(0.996078431f, 0.988235294f, 0.215686275f);

		// Inspector fields
		[SerializeField]
		private UIRoundImage lightImage;
		[SerializeField]
		private AudioEventHandleReference valueChangedAudioHandle;
		[SerializeField]
		private Cyrotor.UI.Interactables.UITooltip tooltip;

		// Private fields.
		private NetworkSynchronizationStatus lastNetworkSynchronizationStatus;
		/// <summary>
		/// Guards the turn-begin desynchronization box so it appears at most once per showing;
		/// reset only in OnBeginShow.
		/// </summary>
		private bool messageBoxShown;

		/// <summary>
		/// Static so callers can check before the component is shown: true only with a session
		/// service, a live session and a session mode other than None.
		/// </summary>
		public static bool ShouldBeShown()
		{
			ISessionService service = Services.GetService<ISessionService>();
			if (service == null)
			{
				return false;
			}
			if (service.Session == null)
			{
				return false;
			}
			if (service.Session.SessionMode == SessionMode.None)
			{
				return false;
			}
			return true;
		}

		protected override void OnBeginShow(bool instant)
		{
			base.OnBeginShow(instant);

			// Forced so the colour, tooltip and sound are applied even when the status equals the
			// one cached from a previous showing.
			this.Refresh(true);

			Services.GetService<ISessionService>().Session.ChatMessageReceived += this.EndTurnWindow_ChatMessageReceived;
			Snapshots.SandboxSnapshot.PresentationDataChanged += this.SandboxSnapshot_PresentationDataChanged;

			this.GetComponent<SquircleButton>().LeftClick += this.EndTurnWindow_SyncLight_LeftClick;
			this.messageBoxShown = false;
		}

		protected override void OnBeginHide(bool instant)
		{
			base.OnBeginHide(instant);
			Services.GetService<ISessionService>().Session?.ChatMessageReceived -= this.EndTurnWindow_ChatMessageReceived;
			Snapshots.SandboxSnapshot.PresentationDataChanged -= this.SandboxSnapshot_PresentationDataChanged;

			this.GetComponent<SquircleButton>().LeftClick -= this.EndTurnWindow_SyncLight_LeftClick;
		}

		private void Refresh(bool force)
		{
			// Unforced calls return early when the status has not changed, so the sound plays only
			// on a change or a forced refresh.
			if(!force && Snapshots.SandboxSnapshot.PresentationData.NetworkSynchronizationStatus == this.lastNetworkSynchronizationStatus)
			{
				return;
			}
			switch (Snapshots.SandboxSnapshot.PresentationData.NetworkSynchronizationStatus)
			{
				// Synchronized takes the no-error colour; Unsynchronized, StandBy and unknown values
				// take the unknown colour.
				case NetworkSynchronizationStatus.Synchronized:
					this.lightImage.Color = noErrorColor;
					break;
				case NetworkSynchronizationStatus.SynchronizationSuspectedFailure:
				case NetworkSynchronizationStatus.SynchronizationSuspectedSeriousFailure:
				case NetworkSynchronizationStatus.SynchronizationFailure:
					this.lightImage.Color = errorColor;
					break;
				case NetworkSynchronizationStatus.StandBy:
				default:
					this.lightImage.Color = unknownColor;
					break;
			}
			if (valueChangedAudioHandle.Value != null)
			{
				UIServiceAccessManager.AudioService?.Post2DEvent(this.valueChangedAudioHandle.Value);
			}

			var localizationService = Services.GetService<ILocalizationService>();
			// The parameter is a key built by appending the enum name; for example, Synchronized
			// gives %DesyncToolSynchronizationStatusNameSynchronized.
			this.tooltip.Message = localizationService.Localize("%DesyncToolSynchronizationStatusFormat", new LocalizedStringParameter()
			{
				StringValue = "%DesyncToolSynchronizationStatusName" + Snapshots.SandboxSnapshot.PresentationData.NetworkSynchronizationStatus.ToString()
			});

			// Cached only after the colour and tooltip are set, for the next unforced comparison.
			this.lastNetworkSynchronizationStatus = Snapshots.SandboxSnapshot.PresentationData.NetworkSynchronizationStatus;
		}

		private void ShowHostDesyncMessage()
		{
			// Sends a message box to ask if the host wants to continue or resync
			MessageModalWindow.ShowMessage(new MessageModalWindow.Message()
			{
				Title = "%DesynchronizationMessageBoxTitle",
				Description = "%DesynchronizationMessageBoxDescriptionHost",
				Buttons = new[] {
					new MessageBoxButton.Data(title: "%ContinueButtonTitle",
						description: "%ContinueButtonDescription",
						action: this.OnContinue,
						identifier: "Continue".AsStatic(),
						isHighlighted: true),
					new MessageBoxButton.Data(title: "%ResyncButtonTitle",
						description: "%ResyncButtonDescription",
						action: this.OnResync,
						identifier: "Resync".AsStatic(),
						isHighlighted: false),
				},
			});
		}

		// Sends a notification to chat that the host wants to continue anyway.
		private bool OnContinue()
		{
			Services.GetService<ISessionService>().Session.SendChatMessage(DesyncResolution.Encode(DesyncResolution.Resolution.Continue));
			return true;
		}

		// Sends a notification to chat that the host wants to resynchronize.
		private bool OnResync()
		{
			// Besides broadcasting the choice, posts a request to the sandbox to load the last
			// autosave.
			Services.GetService<ISessionService>().Session.SendChatMessage(DesyncResolution.Encode(DesyncResolution.Resolution.Resync));
			SandboxManager.PostRequest(new RequestLoadLastAutoSave());
			return true;
		}

		private void EndTurnWindow_SyncLight_LeftClick(IUIButton button)
		{
			// Only the host can reopen the prompt, and only on a confirmed SynchronizationFailure,
			// not on the suspected failure states; this path ignores messageBoxShown.
			if (Services.GetService<ISessionService>().Session.IsHosting && Snapshots.SandboxSnapshot.PresentationData.NetworkSynchronizationStatus == NetworkSynchronizationStatus.SynchronizationFailure)
			{
				this.ShowHostDesyncMessage();
			}
		}

		private void EndTurnWindow_ChatMessageReceived(object sender, ChatMessageReceivedEventArgs e)
		{
			// Messages that do not decode or that come from another source are ignored; a Resync
			// resolution is decoded but causes no action here.
			if (ChatEncoding.TryDecode(e.Message, out string source, out string[] content) && source == "desync-resolution")
			{
				if (DesyncResolution.TryDecode(content, out DesyncResolution.Resolution resolution))
				{
					if(resolution == DesyncResolution.Resolution.Continue)
					{
						WindowsUtils.HideWindow<MessageModalWindow>(false);
					}
				}
			}
		}


		private void SandboxSnapshot_PresentationDataChanged()
		{
			this.Refresh(false);

			// This message box will be shown when we reach the end of turn and we are not synchronized, except if we are master, which has a dedicated message.
			if (Snapshots.SandboxSnapshot.PresentationData.CurrentSandboxStateName == "SandboxState_TurnBegin" && Snapshots.SandboxSnapshot.PresentationData.NetworkSynchronizationStatus == NetworkSynchronizationStatus.SynchronizationFailure && !this.messageBoxShown)
			{
				// Both branches set messageBoxShown afterwards, so further presentation updates
				// while the state is still turn begin with a failure do not stack more boxes.
				if (Services.GetService<ISessionService>().Session.IsHosting)
				{
					this.ShowHostDesyncMessage();
				}
				else
				{
					MessageModalWindow.ShowMessage(new MessageModalWindow.Message()
					{
						Title = "%DesynchronizationMessageBoxTitle",
						Description = "%DesynchronizationMessageBoxDescriptionClient",
					});
				}
				this.messageBoxShown = true;
			}
		}
	}

}
