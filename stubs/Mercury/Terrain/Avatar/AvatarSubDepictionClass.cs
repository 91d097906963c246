// Stand-in for the game's terrain renderer AvatarSubDepictionClass.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarSubDepictionClass
	{
		public enum Enum
		{
			None = 0,
			Body = 1,
			Haircut = 2,
		}
	}
}
