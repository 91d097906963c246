// Stand-in for the game's data TerrainSave: a map read from its file (size, tiles, empires, picture).
namespace Cyrotor.Mercury.Data.Simulation
{
	public class TerrainSave : UnityEngine.ScriptableObject
	{
		public int Width;

		public int Height;

		public int EmpiresCount;

		public int[] TerrainTypeIndices;

		public byte[] Picture;

		public bool Loaded { get; private set; }

		public void LoadIFN()
		{
			this.Loaded = true;
		}

		public string name;
	}
}
