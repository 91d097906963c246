// Stand-in for the terrain renderer's avatar summary.
namespace Cyrotor.Mercury.Terrain.Avatar
{
	public struct AvatarSummary
	{
	}
}
