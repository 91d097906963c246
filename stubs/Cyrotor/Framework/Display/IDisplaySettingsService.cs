// Stand-in for the framework's display settings service.
namespace Cyrotor.Framework.Display
{
	public interface IDisplaySettingsService : IService
	{
	}
}
