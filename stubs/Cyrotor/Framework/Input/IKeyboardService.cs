// Stand-in for the framework's keyboard service.
namespace Cyrotor.Framework.Input
{
	public interface IKeyboardService : IService
	{
	}
}
