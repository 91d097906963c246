/*
 * Declares session-level contracts and data: a command service that runs text commands and
 * registers handlers for them, a controller of session slots that resizes, looks up and commits
 * them and raises a change event, member data, kick reasons, slot change actions, commit options,
 * and the string keys of session metadata.
 */
namespace Cyrotor.Mercury.Session
{
	public interface ICommandService : Cyrotor.Framework.IService
	{
		System.Collections.Generic.IEnumerable<Command> Commands
		{
			get;
		}

		/// <summary>
		/// Two ways to run a command: as one command line, or with the command and its arguments
		/// already split. Both return a bool and hand back a Result through an out parameter, which
		/// every implementation must assign.
		/// </summary>
		bool Execute(string commandLine, out CommandManager.Result result);

		bool Execute(string command, string args, out CommandManager.Result result);

		bool RegisterCommand(Command command, System.Func<string, CommandManager.Result> function);

		void UnregisterCommand(string commandName);
	}

	public interface ISessionSlotController : System.Collections.Generic.IEnumerable<SessionSlot>, System.Collections.IEnumerable
	{
		event System.EventHandler<SessionSlotChangeEventArgs> SessionSlotChange;

		int Count
		{
			get;
		}

		SessionSlot this[int index]
		{
			get;
		}

		void SetSlotCount(int count);

		SessionSlot GetSlot(int index);

		SessionSlot GetSlot(Cyrotor.Framework.Session.Member member);

		SessionSlot GetSlot(Cyrotor.Framework.Networking.NetworkIdentifier identifier);

		/// <summary>
		/// Each lookup key (index, member, network identifier) has a GetSlot form and a TryGetSlot
		/// form; the Try forms return a bool and give the slot through an out parameter, which the
		/// implementer must assign even when returning false.
		/// </summary>
		bool TryGetSlot(int index, out SessionSlot slot);

		bool TryGetSlot(Cyrotor.Framework.Session.Member member, out SessionSlot slot);

		bool TryGetSlot(Cyrotor.Framework.Networking.NetworkIdentifier identifier, out SessionSlot slot);

		int Commit(SessionSlotCommitOptions options = SessionSlotCommitOptions.None);
	}

	public struct MemberData
	{
		public string UserName;

		public int DownloadableContents;

		public bool CanCrossplay;
	}

	public enum MemberKickReason
	{
		/// <summary>
		/// None is 0, the value of a default MemberKickReason.
		/// </summary>
		None,
		KickedByHost,
		NoSessionSlotsAvailable,
		SpectatorsKickedOnLaunch,
		PlatformExclusive,
		CannotCrossplay,
		MismatchingApplicationVersion,
		MismatchingChatEncoding,
		MismatchingMutiplayerCrossCompatibilityVersion,
		MismatchingRuntimeHash,
		HotJoinDisabledWhileGameIsRunning
	}

	/// <summary>
	/// Each const value is copied into every assembly that uses it at compile time, so a changed
	/// value takes effect elsewhere only once those assemblies are rebuilt. Values mix full names
	/// and short forms and are used exactly as written.
	/// </summary>
	public static class MetadataKeys
	{
		public const string GameClientAuthenticated = "GameClientAuthenticated";

		public const string GameClientConnected = "GameClientConnected";

		public const string HotJoin = "HotJoin";

		public const string PlayingGameLocally = "PlayingGameLocally";

		public const string Ready = "Ready";

		public const string Rehosting = "Rehosting";

		public const string SessionState = "SessionState";

		public const string SkipCountdown = "SkipCountdown";

		public const string AllowSpectator = "AllowSpectator";

		public const string AllReady = "AllReady";

		public const string GameClientStates = "gcs";

		public const string GameSaveDescriptor = "GSD";

		public const string GameServerIdentifier = "GameServerIdentifier";

		public const string LoadingGame = "LoadingGame";

		public const string PlayingGame = "PlayingGame";

		public const string SessionConfigurationComplete = "SessionConfigurationComplete";

		public const string ApplicationVersion = "ver";

		public const string SessionName = "sn";

		public const string RuntimeHash = "rh";

		public const string RuntimeModuleConfiguration = "rmc";

		public const string SlotCount = "GameOption_SlotCount";

		public const string StartingEra = "GameOption_StartingEra";

		public const string GameDifficulty = "GameOption_GameDifficulty";

		public const string DownloadableContents = "dlcs";

		public const string GameStatus = "gs";

		public const string GameTurn = "gt";

		public const string ExclusivePlatform = "ep";

		public const string OccupiedSlotCount = "osc";

		public const string IsEditingScenario = "IsEditingScenario";

		public const string ScenarioName = "ScenarioName";
	}

	public enum SessionSlotChangeAction
	{
		Added,
		Removed,
		Updated
	}

	[System.Flags]
	public enum SessionSlotCommitOptions
	{
		/// <summary>
		/// IgnoreDirtyFlag is the only bit, and Commit passes None when called with no arguments.
		/// </summary>
		None = 0,
		IgnoreDirtyFlag = 1
	}
}
