namespace Cyrotor.Mercury.PlayerProfile
{
	/// <summary>
	/// The player profile service's own names for the values it gives out.
	/// </summary>
	public partial class PlayerProfileService
	{
		/// <summary>
		/// The failures found when a trophy definition is validated, as <see cref="TrophyFailureFlags"/>.
		/// </summary>
		public static class TrophyDefinitionValidationFailureFlags
		{
			public const TrophyFailureFlags None = TrophyFailureFlags.None;

			public const TrophyFailureFlags RequireDownloadableContent = TrophyFailureFlags.RequireDownloadableContent;

			public const TrophyFailureFlags InvalidAchievement = TrophyFailureFlags.InvalidAchievement;
		}
	}
}
