// Stand-in for the graphics layer's particle evolver asset; nothing renders, loading only records the indices it was given.
namespace Cyrotor.Graphics.Fx
{
	public class FxEvolverMaterial : UnityEngine.ScriptableObject
	{
		private static uint doublonAvoidanceIndex;

		public string Name
		{
			get
			{
				return this.name;
			}
		}

		public bool Loaded { get; private set; }

		public int EvolverIndex { get; private set; }

		public int MaterialIndex { get; private set; }

		public static uint NextDoublonAvoidanceIndex()
		{
			return ++FxEvolverMaterial.doublonAvoidanceIndex;
		}

		public static FxEvolverMaterial TryLoad(Cyrotor.Framework.Guid guid, bool warnIfMissing = false)
		{
			return Cyrotor.Framework.Asset.AssetDatabase.TryLoadAsset<FxEvolverMaterial>(guid);
		}

		public bool LoadIFN(IFxManager fxManager, uint doublonAvoidanceIndex)
		{
			if (fxManager != null)
			{
				this.Loaded = true;
			}
			return this.Loaded;
		}
	}
}
