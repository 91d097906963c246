/*
 * Exposes one read-only availability status of the type nested in AvatarSettingPrerequisite.
 */
namespace Cyrotor.Mercury.Avatar
{
	public interface IAvailabilityProvider
	{
		AvatarSettingPrerequisite.AvailabilityStatus Availability { get; }
	}
}
