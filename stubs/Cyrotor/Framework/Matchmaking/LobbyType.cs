// Stand-in for the framework's lobby visibility.
namespace Cyrotor.Framework.Matchmaking
{
	public enum LobbyType
	{
		Unknown,
		Public,
		Private,
		FriendsOnly,
		Matchmaking,
		Crossplay
	}
}
