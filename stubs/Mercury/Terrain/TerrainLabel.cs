// Stand-in for the game's terrain renderer TerrainLabel.
namespace Cyrotor.Mercury.Terrain
{
	public struct TerrainLabel
	{
		public enum PlacementMethod
		{
			None = 0,
			Automatic = 1,
		}

		public float Curviness;
		public Cyrotor.Mercury.Terrain.WorldLabelRenderer.MaterialType Material;
		public dynamic Placement;
		public string Text;

		public void Release()
		{
		}

		public void SetAnimation(float arg0, bool arg1)
		{
		}

		public void UpdatePlacement(Cyrotor.Hexagon.OffsetCoords[] arg0, int arg1)
		{
		}
	}
}
