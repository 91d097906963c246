// Stand-in for the framework's interaction service.
namespace Cyrotor.Framework.Interactions
{
	public interface IInteractionService : IService
	{
		InteractionID Subscribe(string name, InteractionManager.Callback callback, ushort group, ushort priority);

		InteractionID Unsubscribe(InteractionID interactionID);

		InteractionResponse PostMessage(ref Message message);
	}
}
