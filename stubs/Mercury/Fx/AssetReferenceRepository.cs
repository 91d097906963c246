// Stand-in for the game's effects AssetReferenceRepository.
namespace Cyrotor.Mercury.Fx
{
	public class AssetReferenceRepository
	{
	}
}
