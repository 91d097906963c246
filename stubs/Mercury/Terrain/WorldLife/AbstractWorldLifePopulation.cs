// Stand-in for the terrain renderer's wildlife population description.
using System.Collections.Generic;

namespace Cyrotor.Mercury.Terrain.WorldLife
{
	public abstract class AbstractWorldLifePopulation : UnityEngine.ScriptableObject
	{
		public string PopulationName;

		public List<AbstractWorldLifeSpecies> Species = new List<AbstractWorldLifeSpecies>();
	}
}
