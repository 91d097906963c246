// Stand-in for the world generator's input.
using Cyrotor.Mercury.WorldGenerator.Generator;

namespace Cyrotor.Mercury.WorldGenerator
{
	public class WorldGeneratorInput
	{
		public WorldGeneratorSettings Settings;
		public WorldGeneratorOptions Options;
		public EmpireDefinition[] Empires;
	}
}
