// Stand-in for the world generator's datatable entry of settings and options.
using Cyrotor.Framework;

namespace Cyrotor.Mercury.WorldGenerator.Generator
{
	public class WorldGeneratorSettingCollectionElement : DatatableElement
	{
		public WorldGeneratorSettings Settings = new WorldGeneratorSettings();
		public WorldGeneratorOptions Options = new WorldGeneratorOptions();
	}
}
