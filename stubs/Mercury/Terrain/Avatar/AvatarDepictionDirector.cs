// Stand-in for the terrain renderer's avatar depiction director; it makes blank depictions and holds its theaters.
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarDepictionDirector : LoadableBehaviour
	{
		private readonly AvatarTheaterTable theaterTable = new AvatarTheaterTable();

		public AvatarDepiction CreateDepiction(string name)
		{
			return new AvatarDepiction();
		}

		public AvatarTheaterTable TheaterTable()
		{
			return this.theaterTable;
		}
	}
}
