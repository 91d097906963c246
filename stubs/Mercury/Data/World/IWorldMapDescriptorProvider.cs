// Stand-in for the game's data IWorldMapDescriptorProvider.
namespace Cyrotor.Mercury.Data.World
{
	public interface IWorldMapDescriptorProvider
	{
	}
}
