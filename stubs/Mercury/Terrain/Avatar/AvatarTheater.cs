// Stand-in for the terrain renderer's avatar theater (a staging of the depiction).
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public class AvatarTheater
	{
		public string Name;
	}
}
