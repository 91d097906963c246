// Stand-in for the framework's storage management service.
namespace Cyrotor.Framework.Storage
{
	public interface IStorageManagementService : IService
	{
	}
}
