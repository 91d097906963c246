// Stand-in for the mod service SDK's signed-in user; nobody is signed in here.
namespace ModIO
{
	public class LocalUser
	{
		public static LocalUser instance = new LocalUser();

		public UserProfile profile;

		public string oAuthToken;

		public bool wasTokenRejected;

		public static UserProfile Profile
		{
			get
			{
				return LocalUser.instance != null ? LocalUser.instance.profile : null;
			}
		}

		public static AuthenticationState AuthenticationState
		{
			get
			{
				if (LocalUser.instance == null || string.IsNullOrEmpty(LocalUser.instance.oAuthToken))
				{
					return AuthenticationState.NoToken;
				}
				return LocalUser.instance.wasTokenRejected ? AuthenticationState.RejectedToken : AuthenticationState.ValidToken;
			}
		}

		public static bool isLoaded
		{
			get
			{
				return LocalUser.instance != null;
			}
		}

		/// <summary>
		/// Empty in this stub, whereas the mod.io Unity plugin's Save writes the local user's data
		/// to disk.
		/// </summary>
		public static void Save()
		{
		}
	}
}
