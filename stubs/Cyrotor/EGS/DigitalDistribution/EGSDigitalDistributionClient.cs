// Stand-in for the second store's digital distribution client; the store client is not running here: nothing is owned, a purchase opens nothing and is never paid, its overlay never shows.
using System.Collections;
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;

namespace Cyrotor.EGS.DigitalDistribution
{
	public class EGSDigitalDistributionClient : Manager, IDigitalDistributionClient, IDigitalDistributionService, IDownloadableContentService
	{
		public bool IsOverlayVisible
		{
			get
			{
				return false;
			}
		}

		public DigitalPlatform GetDigitalPlatform()
		{
			return DigitalPlatform.EGS;
		}

		protected override IEnumerator DoBindServices()
		{
			yield return base.DoBindServices();
			Services.AddService<IDigitalDistributionService>(this);
			Services.AddService<IDownloadableContentService>(this);
		}

		public bool IsInstalled(int number)
		{
			return false;
		}

		public bool IsSubscribed(DownloadableContentIdentifier identifier)
		{
			return false;
		}

		public void OpenPurchaseOverlay(DownloadableContentIdentifier identifier)
		{
		}
	}
}
