// Stand-in for the framework's interaction service.
namespace Cyrotor.Framework.Interactions
{
	public interface IInteractionService : IService
	{
	}
}
