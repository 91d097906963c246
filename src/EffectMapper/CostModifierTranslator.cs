namespace Cyrotor.Mercury.EffectMapper
{
	/// <summary>
	/// Turns cost-modifier data into displayed descriptions with the settings of the loaded
	/// EffectMapperConfiguration.
	/// </summary>
	public static class CostModifierTranslator
	{
		/// <summary>
		/// The configuration given to the last LoadConfiguration call; null until then.
		/// </summary>
		public static EffectMapperConfiguration Configuration { get; private set; }

		/// <summary>
		/// Keeps the configuration for the translations that follow; a later call replaces it.
		/// </summary>
		public static void LoadConfiguration(EffectMapperConfiguration configuration)
		{
			CostModifierTranslator.Configuration = configuration;
		}
	}
}
