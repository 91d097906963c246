// Stand-in for the game's sandbox start settings from a state-share buffer.
namespace Cyrotor.Mercury.Sandbox
{
	public class StateShareStartSettings : SandboxStartSettings
	{
		public byte[] StartupStateShareBuffer;
	}
}
