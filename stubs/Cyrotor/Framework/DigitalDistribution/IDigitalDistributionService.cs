// Stand-in for the framework's digital distribution service.
namespace Cyrotor.Framework.DigitalDistribution
{
	public interface IDigitalDistributionService : IService
	{
	}
}
