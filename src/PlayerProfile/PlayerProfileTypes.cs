/*
 * Defines the plain data of the player profile: metagame notifications, trophy records with their
 * failure flags, and enums for persona system unlocks, profile update and connection status, and
 * remote preset status.
 */
using Cyrotor.UI;

namespace Cyrotor.Mercury.PlayerProfile
{
	public struct NotificationMetagame
	{
		public int NotificationId;

		public NotificationMetagameTypes NotificationMetagameType;

		public bool IsRead;

		public Cyrotor.StaticString ElementReference;
	}

	[CanGenerateUIMapper]
	public enum NotificationMetagameTypes
	{
		[ExcludeFromUIMapperGeneration]
		None,
		Trophy
	}

	[CanGenerateUIMapper]
	public enum PersonaSystemUnlocks
	{
		[ExcludeFromUIMapperGeneration]
		None,
		IncreaseBiasSlotCount,
		IncreaseStrengthSlotCount,
		IncreaseArchetypeSlotCount
	}

	public enum PlayerProfileUpdateStatus
	{
		NoProfile,
		ProfileUpdating,
		ProfileUpToDate
	}

	public enum PlayerProfileConnectionStatus
	{
		NotConnected,
		Connecting,
		Connected,
		ConnexionFailed
	}

	public enum RemotePersonaPresetStatus
	{
		/// <summary>
		/// Locked is 0, so a default-initialized RemotePersonaPresetStatus reads as Locked.
		/// </summary>
		Locked,
		Banned,
		Unlocked
	}

	public struct TrophyInfo
	{
		public Cyrotor.StaticString TrophyName;

		public Cyrotor.StaticString AchievementName;

		public bool HasBeenValidated;

		public double Threshold;

		public double CurrentValue;

		public TrophyFailureFlags FailureFlags;

		public TrophyDefinition TrophyDefinition;
	}

	[System.Flags]
	public enum TrophyFailureFlags
	{
		/// <summary>
		/// The bits combine, so a trophy that both needs downloadable content and has an invalid
		/// achievement carries 3.
		/// </summary>
		None = 0,
		RequireDownloadableContent = 1,
		InvalidAchievement = 2
	}
}
