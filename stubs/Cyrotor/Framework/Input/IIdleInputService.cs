// Stand-in for the framework's idle input service.
namespace Cyrotor.Framework.Input
{
	public interface IIdleInputService : IService
	{
	}
}
