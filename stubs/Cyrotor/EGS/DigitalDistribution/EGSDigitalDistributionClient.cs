// Stand-in for the second store's digital distribution client; the store client is not running here, nothing is owned and its overlay never shows.
using Cyrotor.Framework;
using Cyrotor.Framework.DigitalDistribution;

namespace Cyrotor.EGS.DigitalDistribution
{
	public class EGSDigitalDistributionClient : Manager, IDigitalDistributionClient, IDigitalDistributionService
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
	}
}
