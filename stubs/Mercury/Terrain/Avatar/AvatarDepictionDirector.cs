// Stand-in for the terrain renderer's avatar depiction director; it makes blank depictions (an empty body anchor under the director) and holds its theaters.
using Cyrotor.Graphics;

namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarDepictionDirector : LoadableBehaviour
	{
		private readonly AvatarTheaterTable theaterTable = new AvatarTheaterTable();

		public AvatarDepiction CreateDepiction(string name)
		{
			var depiction = new AvatarDepiction();
			depiction.BodyAnchorTransform = new UnityEngine.GameObject(name).transform;
			depiction.BodyAnchorTransform.SetParent(this.transform);
			return depiction;
		}

		public AvatarTheaterTable TheaterTable()
		{
			return this.theaterTable;
		}
	}
}
