// Stand-in for the framework's lobby ownership controller.
using Cyrotor.Framework.Networking;

namespace Cyrotor.Framework.Matchmaking
{
	public interface ILobbyController
	{
		Session.Member GetLobbyOwner();

		void SetLobbyOwner(NetworkIdentifier networkIdentifier);
	}
}
