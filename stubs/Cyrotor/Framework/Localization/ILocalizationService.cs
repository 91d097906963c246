// Stand-in for the framework's localization service.
namespace Cyrotor.Framework.Localization
{
	public interface ILocalizationService : IService
	{
	}
}
