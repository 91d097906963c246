// Stand-in for the framework's input service.
namespace Cyrotor.Framework.Input
{
	public interface IInputService : IService
	{
	}
}
