// Stand-in for the game's sandbox control instruction, carried by a SandboxControlMessage.
namespace Cyrotor.Mercury.Sandbox
{
	public abstract class SandboxInstruction
	{
	}
}
