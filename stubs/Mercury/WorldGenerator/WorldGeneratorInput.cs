// Stand-in for the game's world generator input.
namespace Cyrotor.Mercury.WorldGenerator
{
	public class WorldGeneratorInput
	{
		public WorldGeneratorSettings Settings;

		public WorldGeneratorOptions Options;

		public EmpireDefinition[] Empires;
	}
}
