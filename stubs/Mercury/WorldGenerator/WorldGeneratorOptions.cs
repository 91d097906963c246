// Stand-in for the game's world generator options.
namespace Cyrotor.Mercury.WorldGenerator
{
	public class WorldGeneratorOptions
	{
		public short WorldWidth;

		public short WorldHeight;

		public int GameSeed;

		public WorldGeneratorOptions Clone()
		{
			return (WorldGeneratorOptions)this.MemberwiseClone();
		}
	}
}
