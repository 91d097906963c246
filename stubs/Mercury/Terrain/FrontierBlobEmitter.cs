// Stand-in for the terrain renderer's emitter of territory frontier blobs; nothing is drawn, emitted blobs are counted.
namespace Cyrotor.Mercury.Terrain
{
	public class FrontierBlobEmitter
	{
		public FrontierBlobEmitter(FrontiersRenderer.FrontiersLayer layer)
		{
			this.Layer = layer;
		}

		public FrontiersRenderer.FrontiersLayer Layer { get; private set; }

		public int EmittedBlobCount { get; private set; }

		public bool Released { get; private set; }

		public static bool DependenciesResolved(int renderContextIndex)
		{
			return true;
		}

		public void EmitTerritoryBlob(Cyrotor.Hexagon.OffsetCoords offsetCoords, int count, float stepDuration)
		{
			this.EmittedBlobCount++;
		}

		public void Release()
		{
			this.Released = true;
		}
	}
}
