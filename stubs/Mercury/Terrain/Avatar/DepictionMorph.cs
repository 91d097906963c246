// Stand-in for the terrain renderer's avatar morph slots.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public enum DepictionMorph
	{
		FullBodyMorph = 0,
		Face = 1,
		Eyes = 2,
		Nose = 3,
		Mouth = 4,
		Count = 5,
	}
}
