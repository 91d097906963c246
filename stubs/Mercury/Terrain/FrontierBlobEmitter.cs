// Stand-in for the game's terrain renderer FrontierBlobEmitter.
namespace Cyrotor.Mercury.Terrain
{
	public class FrontierBlobEmitter
	{
		public void EmitTerritoryBlob(object arg0, int arg1, float arg2)
		{
		}

		public static bool DependenciesResolved(int arg0)
		{
			return default;
		}
	}
}
