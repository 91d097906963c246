// Stand-in for the game's data TerrainSave.
namespace Cyrotor.Mercury.Data.Simulation
{
	public class TerrainSave : UnityEngine.ScriptableObject
	{
		public bool Loaded { get; private set; }

		public void LoadIFN()
		{
			this.Loaded = true;
		}

		public string name;
	}
}
