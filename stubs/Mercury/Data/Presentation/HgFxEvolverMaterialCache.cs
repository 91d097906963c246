// Stand-in for the game's data HgFxEvolverMaterialCache.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class HgFxEvolverMaterialCache
	{
	}
}
