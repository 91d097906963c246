// Stand-in for the framework's interaction handler answers.
namespace Cyrotor.Framework.Interactions
{
	public enum InteractionResponse
	{
		NotHandled,
		Continue,
		Stop,
		HandleGlue,
		Forward,
		ContinueWithError,
		Unhandled,
		Unbreakable,
		Propagate,
		Handled,
		FullyHandled
	}
}
