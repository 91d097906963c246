// Stand-in for the game's sandbox instruction telling that the client's presentation has started.
namespace Cyrotor.Mercury.Sandbox
{
	public partial class PresentationStartedInstruction : Cyrotor.Mercury.Sandbox.SandboxInstruction
	{
	}
}
