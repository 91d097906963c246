/*
 * Declares the service contracts for the player's online profile: an encyclopedia endpoint with an
 * online flag, per-slot persona choice, listing of available persona presets, the profile
 * connection with persona save, load and delete and metagame notifications, and trophy lock
 * checks. Each contract extends Cyrotor.Framework.IService and holds no code, so what a call does
 * is set by its implementer. The request methods return void; beside them sit events that carry a
 * ResponseState, and status and summary properties that callers can read at any time.
 */
namespace Cyrotor.Mercury.PlayerProfile
{
	public interface IEncyclopediaService : Cyrotor.Framework.IService
	{
		bool IsOnline
		{
			get;
		}

		string WikiEndPoint
		{
			get;
		}
	}

	public interface IPlayerProfileSlotController : Cyrotor.Framework.IService
	{
		void InitializeSlotWithInfluencerPersonae();

		/// <summary>
		/// The list is passed by ref, so the implementer can fill the caller's variable in place or
		/// assign it a new value that the caller then sees; the PersonaSummary parameters below
		/// work the same way.
		/// </summary>
		void FillAvailablePersonaeForSlot(int slotIndex, ref Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona> availablePersonae);

		void FillDefaultPersonaFor(int slotIndex, ref Cyrotor.Mercury.Persona.PersonaSummary output);

		void SetRemotePersonaForSlot(int slotIndex, ref Cyrotor.Mercury.Persona.PersonaSummary personaSummary);
	}

	public interface IPersonaListingService : Cyrotor.Framework.IService
	{
		event System.Action<Cyrotor.Mercury.HttpRequest.ResponseState> PersonaeGot;

		event System.Action PersonaPresetListingChanged;

		/// <summary>
		/// fillOnlyUseable defaults to false, and that default comes from this declaration whenever
		/// the call is made through the interface type.
		/// </summary>
		void FillAvailablePersona(Cyrotor.Mercury.ListOfStruct<Cyrotor.Mercury.Persona.AvailablePersona> availablePersonae, bool fillOnlyUseable = false);

		void GetPersonae();

		Cyrotor.Mercury.Persona.PersonaElementAvailableFailureFlag GetRemotePersonaFailureFlags(Cyrotor.Mercury.Persona.PersonaPresetDefinition personaPreset);
	}

	public interface IPlayerProfileService : Cyrotor.Framework.IService
	{
		event System.Action<Cyrotor.Mercury.HttpRequest.ResponseState> ConnexionUpdated;

		event System.Action<Cyrotor.Mercury.HttpRequest.ResponseState> PlayerPersonaGot;

		event System.Action<Cyrotor.Mercury.HttpRequest.ResponseState> PlayerPersonaPosted;

		event System.Action NotificationRaised;

		bool ActivatePersonaRemoteSave
		{
			get;
			set;
		}

		PlayerProfileConnectionStatus ConnectionStatus
		{
			get;
		}

		/// <summary>
		/// A ref-returning getter: writes made through the returned reference, or through a ref
		/// local bound to it, change the implementer's own stored summary.
		/// </summary>
		ref PlayerProfileSummary PlayerProfileSummary
		{
			get;
		}

		Cyrotor.Mercury.ListOfStruct<NotificationMetagame> NotificationMetagame
		{
			get;
		}

		void Connect(string username, string password);

		void Connect();

		void Disconnect();

		void SaveLocalAvatar();

		void SaveLocalPersona(Cyrotor.Mercury.Persona.PersonaId personaId, int customPersonaIndex);

		void PostPlayerPersona();

		void GetPlayerPersona();

		void DeletePlayerPersona();

		void RefreshFromRemoteProfile();

		void MarkNotificationMetagameAsRead(int notificationId);
	}

	public interface ITrophyService : Cyrotor.Framework.IService
	{
		bool IsPersonaElementLocked(Cyrotor.Mercury.Persona.PersonaManager.PersonaSlotPrefix prefix, byte key);

		bool IsArchetypeLocked(Cyrotor.Mercury.Persona.PersonaArchetypeCategories category, Cyrotor.Mercury.Persona.PersonaArchetypeValue value);

		bool IsPersonaPresetLocked(Cyrotor.Mercury.Persona.PersonaPresetDefinition personaPreset);

		void FillTrophyInfoCollection(Cyrotor.Mercury.ListOfStruct<TrophyInfo> trophies);
	}
}
