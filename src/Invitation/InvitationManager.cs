/*
 * Turns accepted multiplayer invites into a move to the chosen lobby, and keeps the invite context
 * in step with the current session's lobby. An invite to the lobby already joined is ignored.
 * Otherwise it is queued at once when there is no session, queued after confirmation when there is
 * one, and answered with a failure message when the identifier is Zero. Update starts the join
 * coroutine once no join is running and the loading screen is hidden. The coroutine then waits up
 * to ten seconds for the staging state.
 */
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Framework.Session;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.Session;
using Cyrotor.Mercury.UI;
using System.Collections;
using UnityEngine;

namespace Cyrotor.Mercury.Invitation
{
	internal class InvitationManager : Manager, IService
	{
		/// <summary>
		/// Set when a lobby is queued, and cleared once Update starts the join coroutine.
		/// </summary>
		private bool newMultiplayerSessionQueued;

		/// <summary>
		/// Stays true while DoOpenMultiplayerSession runs, so Update never starts a second join.
		/// </summary>
		private bool multiplayerSessionCreationInProgress;

		/// <summary>
		/// Only the latest queued lobby is kept. A later invite overwrites it before Update picks
		/// it up.
		/// </summary>
		private NetworkIdentifier lobbyIdentifierQueued = NetworkIdentifier.Zero;

		private IInvitationsService invitationsService;

		private ISessionService sessionService;

		private Session.Session CurrentSession
		{
			get
			{
				return currentSession;
			}
			// Moves the change handler from the old session to the new one, so only the current
			// session reports to Session_SessionChange. Assigning null detaches it.
			set
			{
				if (currentSession != null)
				{
					currentSession.SessionChange -= Session_SessionChange;
				}
				currentSession = value;
				if (currentSession != null)
				{
					currentSession.SessionChange += Session_SessionChange;
				}
			}
		}

		private Session.Session currentSession;

		public override IEnumerator DoStart()
		{
			yield return base.DoStart();

			invitationsService = Services.GetService<IInvitationsService>();
			invitationsService.MultiplayerInviteAccepted += IInvitationsService_MultiplayerInviteAccepted;

			sessionService = Services.GetService<ISessionService>();
			sessionService.SessionChange += SessionService_SessionChange;
		}

		public override IEnumerator DoShutdown()
		{
			yield return base.DoShutdown();

			invitationsService.MultiplayerInviteAccepted -= IInvitationsService_MultiplayerInviteAccepted;
			invitationsService = null;

			sessionService.SessionChange -= SessionService_SessionChange;
			sessionService = null;

			CurrentSession = null;
		}

		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();
			// DoStart reads both services with GetService, so both are waited for here.
			yield return Services.DoWaitForBindService<IInvitationsService>();
			yield return Services.DoWaitForBindService<ISessionService>();
		}

		private void Update()
		{
			if (!newMultiplayerSessionQueued)
			{
				return;
			}

			// The request stays queued while a join runs or the loading screen shows, and is
			// retried on a later frame.
			if (!multiplayerSessionCreationInProgress && !LoadingScreen.Visible)
			{
				Cyrotor.Framework.UnityCoroutine.StartCoroutine<NetworkIdentifier>(this, DoOpenMultiplayerSession, lobbyIdentifierQueued, AcceptMultiplayerInviteExceptionHandler);
				newMultiplayerSessionQueued = false;
			}
		}

		/// <summary>
		/// Called when a session has been create or left.
		/// </summary>
		/// <param name="sender">The sender instance.</param>
		/// <param name="e">The event params.</param>
		private void SessionService_SessionChange(object sender, SessionChangeEventArgs e)
		{
			switch (e.SessionChangeAction)
			{
				case SessionChangeAction.Left:
					CurrentSession = null;
					break;
				case SessionChangeAction.Started:
					// For a session of another type the cast yields null, so no session is
					// tracked.
					CurrentSession = e.Session as Session.Session;
					break;
			}
		}

		/// <summary>
		/// Called when the session had a relevant change.
		/// </summary>
		/// <param name="sender">The sender instance.</param>
		/// <param name="e">The event params.</param>
		private void Session_SessionChange(object sender, SessionChangeEventArgs e)
		{
			switch (e.SessionChangeAction)
			{
				// Once a remote player leaves, the invite context stays on the current lobby, if any.
				case SessionChangeAction.RemotePlayerLeft:
				case SessionChangeAction.MultiplayerModeChanged:
				case SessionChangeAction.Transform:
					// With no session or no lobby, the invite context is detached instead.
					if (e.Session?.Lobby != null)
					{
						invitationsService.AttachMultiplayerInviteContext(e.Session.Lobby.NetworkIdentifier);
					}
					else
					{
						invitationsService.DetachMultiplayerInviteContext();
					}
					break;
			}
		}

		private void IInvitationsService_MultiplayerInviteAccepted(NetworkIdentifier lobbyIdentifier)
		{
			if (sessionService.Session != null && sessionService.Session.Lobby != null && sessionService.Session.Lobby.NetworkIdentifier == lobbyIdentifier)
			{
				return;
			}

			if (lobbyIdentifier != NetworkIdentifier.Zero)
			{
				if (sessionService.Session != null)
				{
					// Leaving a running session needs confirmation. Ok queues the lobby, and
					// Cancel drops the invite.
					MessageModalWindow.ShowMessage(
						new MessageModalWindow.Message()
						{
							Title = "%JoinAnotherLobbyConfirmationTitle",
							Description = "%JoinAnotherLobbyConfirmationDescription",
							Buttons = new MessageBoxButton.Data[]
							{
								new MessageBoxButton.Data(MessageBox.Choice.Cancel, null, true),
								new MessageBoxButton.Data(MessageBox.Choice.Ok, () => QueueLobbyIdentifier(lobbyIdentifier), false)
							}
						});
				}
				else
				{
					QueueLobbyIdentifier(lobbyIdentifier);
				}
			}
			else
			{
				// A Zero identifier is not joined, and a failure message is shown instead.
				MessageModalWindow.ShowMessage(
					new MessageModalWindow.Message()
					{
						Title = "%MultiplayerInvitationFailedMessageBoxTitle",
						Description = "%MultiplayerInvitationFailedMessageBoxDescription",
						Buttons = new MessageBoxButton.Data[]
						{
							new MessageBoxButton.Data(MessageBox.Choice.Ok, null, true)
						}
					});
			}
		}

		private bool QueueLobbyIdentifier(NetworkIdentifier lobbyIdentifier)
		{
			lobbyIdentifierQueued = lobbyIdentifier;
			newMultiplayerSessionQueued = true;
			return true;
		}

		/// <summary>
		/// Execute the coroutine that open new session from a lobbyIdentifier by using <see cref="RuntimeState_OutGame"/> to open it.
		/// </summary>
		/// <param name="lobbyIdentifier">Identifier of the lobby to open.</param>
		private IEnumerator DoOpenMultiplayerSession(NetworkIdentifier lobbyIdentifier)
		{
			multiplayerSessionCreationInProgress = true;

			IRuntimeService runtimeService = Services.GetService<IRuntimeService>();
			ISessionService sessionService = Services.GetService<ISessionService>();
			if ((runtimeService != null) && (sessionService != null))
			{
				if (lobbyIdentifier != NetworkIdentifier.Zero)
				{
					RuntimeStateLobbyParameter outGameParam = new RuntimeStateLobbyParameter(lobbyIdentifier);
					// The lobby identifier goes to the out-game state as its parameter.
					runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new object[] { outGameParam });
				}
				else
				{
					// Without an identifier, a friends-only lobby type is passed instead.
					RuntimeStateLobbyTypeParameter outGameParam = new RuntimeStateLobbyTypeParameter(Cyrotor.Framework.Matchmaking.LobbyType.FriendsOnly);
					runtimeService.Runtime.FiniteStateMachine.PostStateChange(typeof(RuntimeState_OutGame), new object[] { outGameParam });
				}

				// Unscaled time ignores the time scale. For example, a wait that starts at 42.0
				// ends at 52.0 at the latest.
				float timeoutTime = Time.unscaledTime + 10f;
				// Polls once per frame until staging is reached or time runs out. A timeout is not
				// reported.
				while (!(runtimeService.Runtime.FiniteStateMachine.CurrentState is RuntimeState_Staging) && (Time.unscaledTime < timeoutTime))
				{
					yield return null;
				}
			}

			// Also reached at once when either service is missing, so a later queued lobby can
			// still start.
			multiplayerSessionCreationInProgress = false;
		}

		private void AcceptMultiplayerInviteExceptionHandler(object sender, CoroutineExceptionEventArgs e)
		{
			Diagnostics.LogException(e.Exception);
			// Clearing the flag here keeps a failed join from blocking later invites in Update.
			multiplayerSessionCreationInProgress = false;
		}
	}
}
