// Stand-in for the terrain renderer's label written over the map; nothing is drawn, its text and placement are held.
namespace Cyrotor.Mercury.Terrain
{
	public struct TerrainLabel
	{
		public enum PlacementMethod
		{
			None = 0,
			Automatic = 1,
		}

		public TerrainLabel(WorldLabelRenderer renderer, ConstHexBufferProvider constHexBufferProvider, IWorldMapProvider worldMapProvider)
		{
			this.Renderer = renderer;
			this.ConstHexBufferProvider = constHexBufferProvider;
			this.WorldMapProvider = worldMapProvider;
			this.Curviness = 0f;
			this.Material = default(WorldLabelRenderer.MaterialType);
			this.Placement = PlacementMethod.None;
			this.Text = null;
			this.Tiles = null;
			this.TilesCount = 0;
			this.AnimationTime = 0f;
			this.IsVisible = false;
		}

		public WorldLabelRenderer Renderer;
		public ConstHexBufferProvider ConstHexBufferProvider;
		public IWorldMapProvider WorldMapProvider;
		public float Curviness;
		public WorldLabelRenderer.MaterialType Material;
		public PlacementMethod Placement;
		public string Text;
		public Cyrotor.Hexagon.OffsetCoords[] Tiles;
		public int TilesCount;
		public float AnimationTime;
		public bool IsVisible;

		public void Release()
		{
			this.Text = null;
			this.Tiles = null;
			this.TilesCount = 0;
		}

		public void SetAnimation(float time, bool isVisible)
		{
			this.AnimationTime = time;
			this.IsVisible = isVisible;
		}

		public void UpdatePlacement(Cyrotor.Hexagon.OffsetCoords[] tiles, int tilesCount)
		{
			this.Tiles = tiles;
			this.TilesCount = tilesCount;
		}
	}
}
