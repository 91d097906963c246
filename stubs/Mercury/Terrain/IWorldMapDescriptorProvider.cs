// Stand-in for the game's terrain renderer IWorldMapDescriptorProvider.
using Cyrotor.Mercury.Data.World;
using Cyrotor.Hexagon;

namespace Cyrotor.Mercury.Terrain
{
	public interface IWorldMapDescriptorProvider
	{
		int FailureFlags { get; set; }
	}
}
