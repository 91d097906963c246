// Stand-in for the framework's multiplayer invitation service.
using System;
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.DigitalDistribution
{
	public interface IInvitationsService : IService
	{
		event Action<NetworkIdentifier> MultiplayerInviteAccepted;

		void AttachMultiplayerInviteContext(NetworkIdentifier lobbyIdentifier);

		void DetachMultiplayerInviteContext();

		void ShowMultiplayerInviteOverlay(NetworkIdentifier lobbyIdentifier);
	}
}
