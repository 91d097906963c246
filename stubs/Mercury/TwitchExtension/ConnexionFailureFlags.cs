// Stand-in for the streaming extension's connection failure flags.
namespace Cyrotor.Mercury.TwitchExtension
{
	[System.Flags]
	public enum ConnexionFailureFlags
	{
		None = 0,
		ServiceUnavailable = 1,
		InvalidPin = 2,
	}
}
