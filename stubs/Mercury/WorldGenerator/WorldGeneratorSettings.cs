// Stand-in for the game's world generator settings.
namespace Cyrotor.Mercury.WorldGenerator
{
	public class WorldGeneratorSettings
	{
		public WorldGeneratorSettings Clone()
		{
			return (WorldGeneratorSettings)this.MemberwiseClone();
		}
	}
}
