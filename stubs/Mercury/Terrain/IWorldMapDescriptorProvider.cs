// Stand-in for the game's terrain renderer IWorldMapDescriptorProvider.
namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapDescriptorProvider
	{
	}
}
