// Stand-in for the mod service SDK's per-user storage.
namespace ModIO
{
	public static class UserDataStorage
	{
		public static string ActiveUserId { get; private set; }

		public static void SetActiveUser(string userId)
		{
			UserDataStorage.ActiveUserId = userId;
		}
	}
}
