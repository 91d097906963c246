// Stand-in for the game's effects FxComponentBlobHgFxAnchorDataBuffer.
namespace Cyrotor.Mercury.Fx
{
	public class FxComponentBlobHgFxAnchorDataBuffer
	{
		public dynamic Datas;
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
