// Stand-in for the framework's on-screen keyboard service.
namespace Cyrotor.Framework.Input
{
	public interface IKeyboardService : IService
	{
		bool HasAcquiredKeyboard();
	}
}
