// Stand-in for the game's data TerrainElevationResolverCompanion.
namespace Cyrotor.Mercury.Data.World
{
	public class TerrainElevationResolverCompanion : UnityEngine.MonoBehaviour
	{
		public enum ResolutionTypeEnum
		{
			None = 0,
			Naval = 1,
			Land = 2,
			TerrainElevation = 3,
			ProviderElevation = 4,
		}

		public bool ApplyTheoricalHeightToGameObject;
		public bool ForceRefresh;
		public bool Loaded;
		public int RequestIndex;
		public ResolutionTypeEnum ResolutionType;
		/// <summary>
		/// This field hides Unity's Behaviour.enabled instead of wrapping it. Setting it through
		/// this type does not turn the component or its Unity callbacks on or off, as the inherited
		/// property would. Code that holds the object as a Behaviour or MonoBehaviour still reads
		/// and writes Unity's own value.
		/// </summary>
		public bool enabled;

		public void LoadIFN()
		{
		}
	}
}
