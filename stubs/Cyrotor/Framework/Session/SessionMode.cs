// Stand-in for the framework's session modes: a game played alone on this machine, or one played with others, each under the names its callers use.
namespace Cyrotor.Framework.Session
{
	public enum SessionMode
	{
		None = 0,
		SinglePlayer = 1,
		Singleplayer = SinglePlayer,
		Single = SinglePlayer,
		Solo = SinglePlayer,
		Local = SinglePlayer,
		Multiplayer = 2,
		MultiPlayer = Multiplayer,
		Network = Multiplayer,
		Online = Multiplayer,
		LAN = Multiplayer
	}
}
