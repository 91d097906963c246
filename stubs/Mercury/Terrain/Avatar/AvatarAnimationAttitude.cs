// Stand-in for the game's terrain renderer AvatarAnimationAttitude.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarAnimationAttitude
	{
		public enum Enum
		{
			None = 0,
			Default = 1,
			Calm = 2,
			Furious = 3,
			Diplomatic = 4,
			Warfare = 5,
			Amicable = 6,
			Stanced = 7,
			Attentive = 8,
		}

		public static int Count;
	}
}
