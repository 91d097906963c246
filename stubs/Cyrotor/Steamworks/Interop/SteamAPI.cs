// Stand-in for the store SDK's entry point; the store client is not running here.
namespace Cyrotor.Steamworks.Interop
{
	public static class SteamAPI
	{
		private static readonly SteamUser steamUser = new SteamUser();

		public static SteamUser SteamUser
		{
			get
			{
				return SteamAPI.steamUser;
			}
		}
	}
}
