// Stand-in for the framework's session modes.
namespace Cyrotor.Framework.Session
{
	public enum SessionMode
	{
		None,
		SinglePlayer,
		Singleplayer,
		Single,
		Solo,
		Local,
		LAN,
		Network,
		Online,
		Multiplayer,
		MultiPlayer
	}
}
