// Stand-in for the network layer's statistics service.
namespace Cyrotor.Photon.Networking
{
	public interface IPhotonNetworkingStatisticsService : Cyrotor.Framework.IService
	{
		void Update(ref PhotonNetworkingStatistics statistics);
	}
}
