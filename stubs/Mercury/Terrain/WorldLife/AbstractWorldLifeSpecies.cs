// Stand-in for the terrain renderer's wildlife species description.
namespace Cyrotor.Mercury.Terrain.WorldLife
{
	public abstract class AbstractWorldLifeSpecies : UnityEngine.ScriptableObject
	{
	}
}
