namespace Cyrotor.Mercury
{
	/// <summary>
	/// Process-wide switches for testing and debugging. The AutoTest* switches are raised by the
	/// automation assets for the length of a test; the others are set from the debug windows.
	/// Every switch is off until something raises it.
	/// </summary>
	public static class MercuryPreferences
	{
		/// <summary>
		/// Ends a choreography action that outlives its fail-safe life time instead of only logging.
		/// </summary>
		public static bool EndActionOnFailSafeLifeTime { get; set; }

		/// <summary>
		/// Records the pawns' animation timelines for the battle debug window.
		/// </summary>
		public static bool RecordPawnAnimationTimeline { get; set; }

		/// <summary>
		/// Skips the debug details of the audio scores, which are costly to build.
		/// </summary>
		public static bool NoAudioScoreDebug { get; set; }

		/// <summary>
		/// Same as <see cref="EndActionOnFailSafeLifeTime"/>, raised by an automated test.
		/// </summary>
		public static bool AutoTestEndActionOnFailSafeLifeTime { get; set; }

		/// <summary>
		/// Same as <see cref="RecordPawnAnimationTimeline"/>, raised by an automated test.
		/// </summary>
		public static bool AutoTestRecordPawnAnimationTimeline { get; set; }

		/// <summary>
		/// Gives up on a battle state that lasts more than a minute, so a test cannot hang there.
		/// </summary>
		public static bool AutoTestActivateBattleStateTimeout { get; set; }

		/// <summary>
		/// Lets the AI send the empire-ready order for the tested empires.
		/// </summary>
		public static bool AutoTestUseAIEmpireReady { get; set; }

		/// <summary>
		/// Logs every step of the choreographies.
		/// </summary>
		public static bool AutoTestVerboseChoreographyLogs { get; set; }

		/// <summary>
		/// Puts every switch back to off. Called when the application starts, so that nothing is
		/// left over from an earlier run in the same process.
		/// </summary>
		public static void InitializeStatics()
		{
			MercuryPreferences.EndActionOnFailSafeLifeTime = false;
			MercuryPreferences.RecordPawnAnimationTimeline = false;
			MercuryPreferences.NoAudioScoreDebug = false;
			MercuryPreferences.AutoTestEndActionOnFailSafeLifeTime = false;
			MercuryPreferences.AutoTestRecordPawnAnimationTimeline = false;
			MercuryPreferences.AutoTestActivateBattleStateTimeout = false;
			MercuryPreferences.AutoTestUseAIEmpireReady = false;
			MercuryPreferences.AutoTestVerboseChoreographyLogs = false;
		}
	}
}
