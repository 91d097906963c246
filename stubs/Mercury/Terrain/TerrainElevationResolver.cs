// Stand-in for the terrain renderer's resolver that sets renderers on the terrain's height; nothing is drawn, the companions it was applied to are counted.
using Cyrotor.Graphics;
using Cyrotor.Mercury.Data.World;

namespace Cyrotor.Mercury.Terrain
{
	public class TerrainElevationResolver : LoadableBehaviour
	{
		public int AppliedCount { get; private set; }

		public void ApplyToAllRenderer(TerrainElevationResolverCompanion companion)
		{
			if (companion != null)
			{
				this.AppliedCount++;
			}
		}
	}
}
