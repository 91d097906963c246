/*
 * Serializable availability wrapper; Available is 0, so a default instance is Available.
 */
using System;

namespace Cyrotor.Mercury.Avatar
{
	[Serializable]
	public struct AvatarSettingPrerequisite
	{
		public AvatarSettingPrerequisite.AvailabilityStatus Availability;

		public enum AvailabilityStatus
		{
			Available,
			Locked
		}
	}
}
