// Stand-in for the terrain renderer's world-space line renderer; only its style description is used.
namespace Cyrotor.Mercury.Terrain
{
	public class WorldSpaceLineRenderer
	{
		[System.Serializable]
		public struct Style
		{
			public static Style DefaultValue
			{
				get
				{
					return new Style { Width = 1f, GlowWidth = 0f, Color = UnityEngine.Color.white };
				}
			}

			public float Width;
			public float GlowWidth;
			public UnityEngine.Color Color;
			public UnityEngine.Material Material;
		}
	}
}
