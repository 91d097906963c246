/*
 * Sharing modes; None is 0, so it is the default.
 */
namespace Cyrotor.Mercury.DigitalDistribution
{
	public enum DownloadableContentSharing
	{
		None,
		SharedByServer,
		SharedByClient
	}
}
