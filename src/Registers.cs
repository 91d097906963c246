/*
 * Gathers, as compile-time string constants, the key paths that other code reads and writes,
 * grouped by first segment: Settings by option category, Player for one-time flags, Session for
 * per-slot choices.
 */
namespace Cyrotor.Mercury
{
	/// <summary>
	/// The registry paths under which the game keeps the player's settings and flags between runs
	/// (see Application.Registry). The Slot* paths are formats: the session slot's index replaces
	/// {0}. LocalTutorialData is a prefix that the tutorial key follows.
	/// </summary>
	public static class Registers
	{
		/// <summary>
		/// Being const, these values are copied into calling code at compile time; changing a path
		/// also leaves values stored under the old path unread.
		/// </summary>
		public const string ActivateAutoSave = "Settings/Gameplay/ActivateAutoSave";

		public const string AutoSaveFrequencyPath = "Settings/Gameplay/AutoSaveFrequency";

		public const string MaximumNumberOfAutoSaveFiles = "Settings/Gameplay/MaximumNumberOfAutoSaveFiles";

		public const string CalendarDefinitionName = "Settings/Gameplay/CalendarDefinitionName";

		public const string EnableBattleAutoResolve = "Settings/Gameplay/EnableBattleAutoResolve";

		public const string ActivateNarrator = "Settings/Audio/ActivateNarrator";

		public const string ActivateUnitVoices = "Settings/Audio/ActivateUnitVoices";

		public const string EdgePanningRate = "Settings/Controls/EdgePanningRate";

		public const string CameraHorizontalSpeed = "Settings/Controls/CameraHorizontalSpeed";

		public const string CameraVerticalSpeed = "Settings/Controls/CameraVerticalSpeed";

		public const string ActivateGridPath = "Settings/Display/ActivateGrid";

		public const string ActivateFimsPath = "Settings/Display/ActivateFims";

		public const string PaletteName = "Settings/Display/PaletteName";

		public const string LogitechGSDK = "Settings/Devices/LogitechGSDK";

		public const string LinkEpicAccountPath = "Settings/Account/LinkEpicAccount";

		public const string CloudRemoteStorage = "Settings/Storage/CloudRemoteStorage";

		public const string SerializationFormat = "Settings/Storage/SerializationFormat";

		public const string FTUXDone = "Player/FTUXDone";

		public const string FTUXDoneRegistryVersion = "Player/FTUXDoneRegistryVersion";

		public const string AvatarCustomizedOnce = "Player/AvatarCustomizedOnce";

		public const string ModdingWarningAcknowledged = "Player/ModdingWarningAcknowledged";

		public const string StadiaStateShareTutorialAcknowledged = "Player/StadiaStateShareTutorialAcknowledged";

		public const string CanSkipOpenDevIntroVideo = "Player/CanSkipOpenDevIntroVideo";

		public const string CanSkipOpenDevOutroVideo = "Player/CanSkipOpenDevOutroVideo";

		/// <summary>
		/// The trailing slash belongs to the constant, so a key appended directly becomes a child:
		/// key X gives Player/Tutorial/X.
		/// </summary>
		public const string LocalTutorialData = "Player/Tutorial/";

		/// <summary>
		/// Formatting with slot 2 gives Session/Slot2/Color; the six Slot* paths differ only in
		/// their last segment, so one slot's values share a parent.
		/// </summary>
		public const string SlotColorName = "Session/Slot{0}/Color";

		public const string SlotFactionName = "Session/Slot{0}/Faction";

		public const string SlotEmpireSymbolName = "Session/Slot{0}/EmpireSymbol";

		public const string SlotBannerOrnament = "Session/Slot{0}/BannerOrnament";

		public const string SlotPersonaDomain = "Session/Slot{0}/PersonaDomain";

		public const string SlotPersonaUniqueID = "Session/Slot{0}/PersonaUniqueID";
	}
}
