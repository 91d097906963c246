// Stand-in for the game's terrain renderer DepictionMorph.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class DepictionMorph
	{
		public Cyrotor.Mercury.Terrain.Avatar.DepictionMorph FullBodyMorph;
		public static Cyrotor.Mercury.Terrain.Avatar.DepictionMorph Count;
		public static Cyrotor.Mercury.Terrain.Avatar.DepictionMorph Eyes;
		public static Cyrotor.Mercury.Terrain.Avatar.DepictionMorph Face;
		public static Cyrotor.Mercury.Terrain.Avatar.DepictionMorph Mouth;
		public static Cyrotor.Mercury.Terrain.Avatar.DepictionMorph Nose;
	}
}
