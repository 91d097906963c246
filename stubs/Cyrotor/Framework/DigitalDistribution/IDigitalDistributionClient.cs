// Stand-in for the framework's digital distribution client.
namespace Cyrotor.Framework.DigitalDistribution
{
	public interface IDigitalDistributionClient
	{
	}
}
