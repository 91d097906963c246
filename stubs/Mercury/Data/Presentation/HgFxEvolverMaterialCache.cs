// Stand-in for the game's data HgFxEvolverMaterialCache.
namespace Cyrotor.Mercury.Data.Presentation
{
	public class HgFxEvolverMaterialCache
	{
		public int EvolverMaterialAndEvolverIndex;
		public Cyrotor.Graphics.Fx.FxEvolverMaterial LoadedEvolverMaterial;

		public void LoadIFN(Cyrotor.Graphics.Fx.IFxManager arg0, uint arg1)
		{
		}

		public bool RefreshLoadedObject(Cyrotor.Framework.Guid arg0)
		{
			return default;
		}

		public void Unload()
		{
		}
	}
}
