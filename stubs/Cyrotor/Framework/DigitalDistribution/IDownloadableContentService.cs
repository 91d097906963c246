// Stand-in for the framework's downloadable content service.
namespace Cyrotor.Framework.DigitalDistribution
{
	public interface IDownloadableContentService : IService
	{
		bool IsInstalled(int number);

		bool IsSubscribed(DownloadableContentIdentifier identifier);

		void OpenPurchaseOverlay(DownloadableContentIdentifier identifier);
	}
}
