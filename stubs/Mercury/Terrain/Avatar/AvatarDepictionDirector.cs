// Stand-in for the game's terrain renderer AvatarDepictionDirector.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarDepictionDirector
	{
		public bool Loaded;
		public dynamic gameObject;

		public Cyrotor.Mercury.Terrain.Avatar.AvatarDepiction CreateDepiction(string arg0)
		{
			return default;
		}

		public void LoadIFN()
		{
		}

		public dynamic TheaterTable()
		{
			return default;
		}
	}
}
