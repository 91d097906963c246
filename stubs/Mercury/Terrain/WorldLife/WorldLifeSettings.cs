// Stand-in for the terrain renderer's wildlife settings; they hold their populations and report empty statistics.
namespace Cyrotor.Mercury.Terrain.WorldLife
{
	public class WorldLifeSettings : UnityEngine.ScriptableObject
	{
		public struct PopulationStatisticsEntry
		{
			public uint PopulationCount;
		}

		public AbstractWorldLifePopulation[] Populations = new AbstractWorldLifePopulation[0];

		public int GetMaxSpecies()
		{
			int maxSpecies = 0;
			for (int index = 0; index < this.Populations.Length; index++)
			{
				if (this.Populations[index] != null && this.Populations[index].Species.Count > maxSpecies)
				{
					maxSpecies = this.Populations[index].Species.Count;
				}
			}
			return maxSpecies;
		}

		public PopulationStatisticsEntry[] GetPopulationStatistics()
		{
			return new PopulationStatisticsEntry[this.Populations.Length * (this.GetMaxSpecies() + 1)];
		}
	}
}
