// Stand-in for the game's data HexMapFeedbackProvider.
namespace Cyrotor.Mercury.Data.World
{
	public class HexMapFeedbackProvider
	{
		public void AddDataToComputeShaderMaterial(ref Cyrotor.Graphics.ComputeShaderMaterial arg0)
		{
		}

		public bool DependenciesResolved()
		{
			return default;
		}

		public void Load(object arg0, object arg1)
		{
		}

		public void OnPreCullEvent(object arg0)
		{
		}

		public void SetRoadData(Cyrotor.Hexagon.OffsetCoords arg0, object arg1)
		{
		}

		public void Unload()
		{
		}
	}
}
