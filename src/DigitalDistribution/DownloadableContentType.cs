/*
 * Content kinds; Undefined is 0, so a default value is Undefined.
 */
namespace Cyrotor.Mercury.DigitalDistribution
{
	public enum DownloadableContentType
	{
		Undefined,
		Expansion,
		Addon,
		Update
	}
}
