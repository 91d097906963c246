// Stand-in for the terrain renderer's wildlife manager; nothing lives or moves, the statistics switch and settings are held.
namespace Cyrotor.Mercury.Terrain.WorldLife
{
	public class WorldLifeManager : UnityEngine.MonoBehaviour
	{
		public WorldLifeSettings Settings;

		public bool StatisticsOn { get; private set; }

		public void SetStatistics(bool statisticsOn)
		{
			this.StatisticsOn = statisticsOn;
		}
	}
}
