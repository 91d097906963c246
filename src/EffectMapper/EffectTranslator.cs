namespace Cyrotor.Mercury.EffectMapper
{
	/// <summary>
	/// Turns effect data into displayed descriptions with the settings of the loaded
	/// EffectMapperConfiguration.
	/// </summary>
	public static class EffectTranslator
	{
		/// <summary>
		/// The configuration given to the last Load call; null until then.
		/// </summary>
		public static EffectMapperConfiguration Configuration { get; private set; }

		/// <summary>
		/// Keeps the configuration for the translations that follow; a later call replaces it.
		/// </summary>
		public static void Load(EffectMapperConfiguration configuration)
		{
			EffectTranslator.Configuration = configuration;
		}
	}
}
