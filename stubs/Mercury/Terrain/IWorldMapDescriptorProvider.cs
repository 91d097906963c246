// Stand-in for the terrain renderer's contract of a provider of the map's description.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapDescriptorProvider
	{
		int FailureFlags { get; set; }
	}
}
