// Stand-in for the framework's idle input service.
namespace Cyrotor.Framework.Input
{
	public interface IIdleInputService : IService
	{
		void BeginIdleInput(string tag, ulong timeoutInMilliseconds);

		void EndIdleInput(string tag);

		bool IsIdleInputActive(string tag);
	}
}
