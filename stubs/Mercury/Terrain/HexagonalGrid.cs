// Stand-in for the terrain renderer's hexagonal grid overlay; nothing is drawn, layer opacities are held.
using System.Collections.Generic;

namespace Cyrotor.Mercury.Terrain
{
	public class HexagonalGrid : UnityEngine.MonoBehaviour
	{
		public enum GridLayers
		{
			SmallGrid = 0,
			LargeGrid = 1,
		}

		private readonly Dictionary<GridLayers, float> opacities = new Dictionary<GridLayers, float>();

		public void SetGridLayerOpacity(GridLayers layer, float opacity)
		{
			this.opacities[layer] = opacity;
		}

		public float GetGridLayerOpacity(GridLayers layer)
		{
			return this.opacities.TryGetValue(layer, out float opacity) ? opacity : 0f;
		}
	}
}
