// Stand-in for the game's effects FxComponentBlobHgFxAnchorDataBuffer.
namespace Cyrotor.Mercury.Fx
{
	public class FxComponentBlobHgFxAnchorDataBuffer : Cyrotor.Graphics.Fx.FxComponent
	{
		public Cyrotor.Mercury.Fx.HgFxAnchorData[] Datas;
		public bool Loaded;

		public int AllocateOneIndex(object arg0)
		{
			return default;
		}

		public bool DependenciesResolved()
		{
			return default;
		}

		public void FreeOneIndex(int arg0, object arg1)
		{
		}

		public void LoadIFN()
		{
		}
	}
}
