using System;
using System.Linq;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;
using Cyrotor.Framework.Networking;
using Cyrotor.Framework.Runtime;
using Cyrotor.Mercury.Runtime;
using Cyrotor.Mercury.UI;
using Cyrotor.Steamworks.DigitalDistribution;
using Cyrotor.UI.Renderers;
using Xunit;
using Assert = Xunit.Assert;

namespace Mercury.Tests.Invitation
{
	/// <summary>
	/// A multiplayer invitation accepted on the store.
	/// </summary>
	[Collection("Game")]
	public class InvitationTests
	{
		private readonly GameFixture game;

		public InvitationTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// From the main menu, the invitation's lobby is opened through the out-game and staging states; the session
		/// reaches no lobby beyond this machine, so the game comes back out of the game with the invalid lobby message,
		/// which Ok closes.
		/// </summary>
		[Fact]
		public void AnAcceptedInvitationOpensItsLobbyAsFarAsTheSessionAnswers()
		{
			this.game.StartToMainMenu();
			NetworkIdentifier stagedLobby = NetworkIdentifier.Zero;
			EventHandler<FiniteStateChangeEventArgs> stateChange = (sender, e) =>
			{
				if (e.Action == FiniteStateChangeAction.Begin && e.State.GetType().Name == "RuntimeState_Staging" && e.Parameters.FirstOrDefault() is RuntimeStateLobbyParameter lobby)
				{
					stagedLobby = lobby.Identifier;
				}
			};
			FiniteStateMachine stateMachine = Services.GetService<IRuntimeService>().Runtime.FiniteStateMachine;
			stateMachine.StateChange += stateChange;
			try
			{
				((SteamworksDigitalDistributionClient)Services.GetService<IInvitationsService>()).RaiseMultiplayerInviteAccepted(new NetworkIdentifier(42));

				Assert.True(GameFixture.RunUntil(() => UnityEngine.Object.FindObjectsOfType<MessageBox>().Any(box => box.Shown && box.GetComponentsInChildren<UILabel>(true).Any(label => label.Text == "%JoinGameScreenInvalidLobbyTitle")), 30));
				Assert.Equal(new NetworkIdentifier(42), stagedLobby);
				Mercury.Tests.Menus.Menus.Answer(MessageBox.Choice.Ok);
				Assert.True(GameFixture.RunUntil(() => !Mercury.Tests.Menus.Menus.Window<MessageModalWindow>().Shown, 5));
			}
			finally
			{
				stateMachine.StateChange -= stateChange;
			}
		}
	}
}
