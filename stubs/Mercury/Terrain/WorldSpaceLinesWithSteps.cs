// Stand-in for the game's terrain renderer WorldSpaceLinesWithSteps.
namespace Cyrotor.Mercury.Terrain
{
	public class WorldSpaceLinesWithSteps
	{
		public float Curve;
		public int CurveSubdivision;
		public float HideAnimationDuration;
		public dynamic Lines;
		public int LinesCount;
		public float ShowAnimationDuration;
		public dynamic Steps;
		public int StepsCount;

		public int AddLine(ref dynamic arg0)
		{
			return default;
		}

		public void AddStep(ref dynamic arg0)
		{
		}

		public void Apply()
		{
		}

		public void Clear()
		{
		}

		public bool DependenciesResolved()
		{
			return default;
		}

		public void Load(Cyrotor.Mercury.Terrain.WorldSpaceLineRenderer.Style[] arg0, float arg1, float arg2)
		{
		}

		public void SetLineVisibility(int arg0, bool arg1)
		{
		}

		public void Unload()
		{
		}

		public void UpdateStyles(Cyrotor.Mercury.Terrain.WorldSpaceLineRenderer.Style[] arg0)
		{
		}
	}
}
