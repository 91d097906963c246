// Stand-in for the terrain renderer's avatar morph slots.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public enum DepictionMorph
	{
		Face = 0,
		Eyes = 1,
		Nose = 2,
		Mouth = 3,
		FullBodyMorph = 4,
		Count = 5,
	}
}
