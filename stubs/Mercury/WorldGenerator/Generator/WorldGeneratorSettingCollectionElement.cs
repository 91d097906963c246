// Stand-in for the game's world generator setting data table element.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.WorldGenerator.Generator
{
	public class WorldGeneratorSettingCollectionElement : DatatableElement
	{
		public WorldGeneratorSettings Settings;

		public WorldGeneratorOptions Options;
	}
}
