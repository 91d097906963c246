// Stand-in for the game's data ProjectileAsset.
namespace Cyrotor.Mercury.Data.World
{
	public class ProjectileAsset
	{
	}
}
