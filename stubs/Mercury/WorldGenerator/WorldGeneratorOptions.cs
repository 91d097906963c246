// Stand-in for the world generator's options; they hold what is set.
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
