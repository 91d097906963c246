// Stand-in for the framework's input action mapping service.
namespace Cyrotor.Framework.Input
{
	public interface IActionMappingService : IService
	{
	}
}
